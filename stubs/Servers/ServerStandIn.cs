// Stand-in for the company's servers: hosting of every listener (back end on :80, GraphQL on :5000,
// demo address file and online help page on :443 over TLS, mail server on :587 with STARTTLS) around one
// in-memory store.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed record Mail(string From, string To, string Subject, string Body);

    public sealed partial class ServerStandIn : IAsyncDisposable
    {
        public const string CertificateFile = "/etc/zendara-standin/standin.pfx";
        public JObject Store { get; }
        public IReadOnlyList<Mail> Mails => mails;
        public string FilesDirectory { get; }
        readonly List<Mail> mails = new List<Mail>();
        readonly object gate = new object();
        WebApplication web;
        SmtpServer.SmtpServer smtp;
        CancellationTokenSource stop = new CancellationTokenSource();
        Task smtpTask = Task.CompletedTask;
        X509Certificate2 cert;

        ServerStandIn(string storePath)
        {
            storePath ??= Path.Combine(AppContext.BaseDirectory, "store.json");
            FilesDirectory = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(storePath)), "files");
            using var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(File.ReadAllText(storePath))) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None };
            Store = JObject.Load(reader);
        }

        public static async Task<ServerStandIn> StartAsync(string storePath = null)
        {
            var s = new ServerStandIn(storePath);
            s.cert = LoadCertificate();
            await s.StartWebAsync();
            s.StartMail();
            return s;
        }

        static X509Certificate2 LoadCertificate()
        {
            if (!File.Exists(CertificateFile))
            {
                Console.WriteLine("warning: no certificate at " + CertificateFile + " (run stubs/hosts.sh); HTTPS on 443 and STARTTLS on 587 are off");
                return null;
            }
            return X509CertificateLoader.LoadPkcs12FromFile(CertificateFile, "");
        }

        async Task StartWebAsync()
        {
            var b = WebApplication.CreateSlimBuilder();
            b.Logging.ClearProviders();
            b.WebHost.ConfigureKestrel(k =>
            {
                k.Limits.MaxRequestBodySize = null;
                k.Listen(IPAddress.Loopback, 80);
                k.Listen(IPAddress.Loopback, 5000);
                if (cert != null)
                {
                    k.Listen(IPAddress.Loopback, 443, o => o.UseHttps(cert));
                }
            });
            web = b.Build();
            web.MapGet("/ipzendarademo.txt", () => Results.Text("http://127.0.0.1", "text/plain"));
            web.MapGet("/dph_mobile_introduction.html", () => Results.Text(HelpPage, "text/html; charset=utf-8"));
            web.MapPost("/graphql", GraphQL);
            // The sites (virtual directories) the back end is installed under: the README's and the demo
            // sign-in's; a path under no site gets the web server's 404, as for a directory that does not exist.
            foreach (var site in new[] { "ZendaRa", "Welretro" })
            {
                web.MapPost("/" + site + "/{**path}", Asmx);
                web.MapGet("/" + site + "/{**path}", Page);
            }
            await web.StartAsync();
        }

        async Task Asmx(HttpContext c)
        {
            var path = c.Request.Path.Value;
            var method = path.Substring(path.LastIndexOf('/') + 1);
            string body;
            using (var r = new StreamReader(c.Request.Body, Encoding.UTF8))
            {
                body = await r.ReadToEndAsync();
            }
            Console.WriteLine("[server] " + method);
            var f = new Form(body);
            string reply;
            try
            {
                lock (gate)
                {
                    reply = Call(method, f) ?? throw new InvalidOperationException("Unknown web method " + method + ".");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] " + method + " failed: " + e);
                c.Response.StatusCode = 500;
                reply = "System.InvalidOperationException: " + e.Message;
            }
            c.Response.ContentType = reply.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
            await c.Response.WriteAsync(reply);
        }

        public async ValueTask DisposeAsync()
        {
            stop.Cancel();
            smtp?.Shutdown();
            try
            {
                await smtpTask;
            }
            catch (OperationCanceledException)
            {
            }
            if (web != null)
            {
                await web.StopAsync();
                await web.DisposeAsync();
            }
        }

        public static async Task Main()
        {
            await using var s = await StartAsync();
            Console.WriteLine("Servers stand-in: back end http://127.0.0.1/ZendaRa/wswelretro/wswelretro.asmx/..., GraphQL http://127.0.0.1:5000/graphql, https://demo-config.example/ipzendarademo.txt, smtp mail.empresa.example:587. Ctrl+C ends.");
            var done = new TaskCompletionSource();
            void End(System.Runtime.InteropServices.PosixSignalContext c)
            {
                c.Cancel = true;
                done.TrySetResult();
            }
            using var sigint = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGINT, End);
            using var sigterm = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, End);
            await done.Task;
        }
    }

    // The form fields of one request (application/x-www-form-urlencoded, any size).
    public sealed class Form
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Form(string body)
        {
            foreach (var p in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = p.IndexOf('=');
                string k = i < 0 ? p : p.Substring(0, i), x = i < 0 ? "" : p.Substring(i + 1);
                values[Unescape(k)] = Unescape(x);
            }
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        public string this[string key] => values.TryGetValue(key, out var x) ? x : "";

        // Ids: "" counts as "0".
        public string Id(string key)
        {
            var x = this[key];
            return x == "" ? "0" : x;
        }

        public int Int(string key) => int.TryParse(this[key], out var n) ? n : 0;
    }
}
