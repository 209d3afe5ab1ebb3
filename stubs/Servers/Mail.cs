// Stand-in for the company's mail server mail.empresa.example:587 (STARTTLS, the Contáctenos account);
// SmtpServer does the protocol, each message received is printed and kept in Mails.
using System.Buffers;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        public const string MailUser = "mobile@empresa.example", MailPassword = "SMTP_PASSWORD";

        void StartMail()
        {
            if (cert == null)
            {
                return;
            }
            var options = new SmtpServerOptionsBuilder().ServerName("mail.empresa.example")
                .Endpoint(b => b.Endpoint(new IPEndPoint(IPAddress.Loopback, 587)).Certificate(cert).AuthenticationRequired().AllowUnsecureAuthentication(false))
                .Build();
            var sp = new SmtpServer.ComponentModel.ServiceProvider();
            sp.Add(new MailStore(this));
            sp.Add(new Auth());
            smtp = new SmtpServer.SmtpServer(options, sp);
            smtpTask = smtp.StartAsync(stop.Token);
        }

        sealed class Auth : UserAuthenticator
        {
            public override Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token) =>
                Task.FromResult(user == MailUser && password == MailPassword);
        }

        sealed class MailStore : MessageStore
        {
            readonly ServerStandIn server;

            public MailStore(ServerStandIn server) => this.server = server;

            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken token)
            {
                var text = Encoding.UTF8.GetString(buffer.ToArray()).Replace("\r\n", "\n");
                int split = text.IndexOf("\n\n");
                string head = split < 0 ? text : text.Substring(0, split), body = split < 0 ? "" : text.Substring(split + 2);
                head = Regex.Replace(head, "\n[ \t]+", " ");
                string H(string name) => Regex.Match(head, "^" + name + ":[ \t]*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();
                var enc = H("Content-Transfer-Encoding").ToLowerInvariant();
                if (enc == "base64")
                {
                    body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", ""))).Replace("\r\n", "\n");
                }
                else if (enc == "quoted-printable")
                {
                    body = QuotedPrintable(body);
                }
                var mail = new Mail(transaction.From.AsAddress(), string.Join(", ", transaction.To.Select(t => t.AsAddress())), Words(H("Subject")), body.TrimEnd('\n'));
                lock (server.mails)
                {
                    server.mails.Add(mail);
                }
                Console.WriteLine("[mail] from " + mail.From + " to " + mail.To + ": " + mail.Subject + "\n" + mail.Body);
                return Task.FromResult(SmtpResponse.Ok);
            }

            static string QuotedPrintable(string s)
            {
                s = s.Replace("=\n", "");
                var bytes = new List<byte>();
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                    {
                        bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                        i += 2;
                    }
                    else
                    {
                        bytes.AddRange(Encoding.UTF8.GetBytes(s[i].ToString()));
                    }
                }
                return Encoding.UTF8.GetString(bytes.ToArray());
            }

            // Encoded words in headers: =?utf-8?B?...?= and =?utf-8?Q?...?=.
            static string Words(string h) => Regex.Replace(h, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=\s*", m =>
            {
                var e = Encoding.GetEncoding(m.Groups[1].Value);
                return m.Groups[2].Value.ToUpperInvariant() == "B"
                    ? e.GetString(Convert.FromBase64String(m.Groups[3].Value))
                    : QuotedPrintable(m.Groups[3].Value.Replace('_', ' '));
            });
        }
    }
}
