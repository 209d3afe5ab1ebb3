// Stand-in for the company's back end (wswelretro.asmx): dispatch by method name, reply helpers,
// store look-ups and derived values (compliance, colours from ranges, counts), session methods.
using System.Globalization;
using System.Reflection;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        long stampCounter = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;

        string Call(string method, Form f)
        {
            var m = GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(Form) });
            try
            {
                return m == null || m.ReturnType != typeof(string) ? null : (string)m.Invoke(this, new object[] { f });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static string J(object data) => JsonConvert.SerializeObject(new { data });

        static string X(bool b) => "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<boolean xmlns=\"http://tempuri.org/\">" + (b ? "true" : "false") + "</boolean>";

        static string X(string s) => "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + (string.IsNullOrEmpty(s)
            ? "<string xmlns=\"http://tempuri.org/\" />"
            : "<string xmlns=\"http://tempuri.org/\">" + SecurityElement.Escape(s) + "</string>");

        IEnumerable<JObject> T(string table) => ((JArray)Store[table]).Cast<JObject>();

        IEnumerable<JObject> T(string table, string modelo) => T(table).Where(r => S(r, "modelo") == modelo);

        static string S(JToken o, string k) => o[k]?.ToString() ?? "";

        static double D(JToken o, string k) => o[k] == null || o[k].Type == JTokenType.Null ? 0 : (double)o[k];

        static double R2(double d) => Math.Round(d, 2);

        static string Dec2(double d) => d.ToString("0.00", Inv);

        static string Date(string iso) => iso == "" ? "" : DateTime.Parse(iso, Inv).ToString("dd/MM/yyyy", Inv);

        string NewStamp() => "0x" + (++stampCounter).ToString("X16");

        string NewImageStamp()
        {
            var t = DateTime.Now;
            foreach (var i in T("imagenes"))
            {
                if (DateTime.TryParseExact(S(i, "stamp"), "yyyyMMddHHmmss", Inv, DateTimeStyles.None, out var s) && s >= t)
                {
                    t = s.AddSeconds(1);
                }
            }
            return t.ToString("yyyyMMddHHmmss", Inv);
        }

        static int NextId(IEnumerable<JObject> rows, string key = "id") => rows.Select(r => (int)r[key]).DefaultIfEmpty(0).Max() + 1;

        // Colour of a value: the range of the model with the tightest bound that contains it.
        string Color(string modelo, double v)
        {
            JObject best = null;
            double gap = double.MaxValue;
            foreach (var r in T("rangos", modelo))
            {
                double b = D(r, "FRONTERA");
                bool hit = S(r, "RELACION") switch
                {
                    "<" => v < b,
                    "<=" => v <= b,
                    ">" => v > b,
                    ">=" => v >= b,
                    _ => v == b
                };
                if (hit && Math.Abs(b - v) < gap)
                {
                    gap = Math.Abs(b - v);
                    best = r;
                }
            }
            return best == null ? "#9E9E9E" : S(best, "COLORHEXA");
        }

        static int ColorInt(string hex) => Convert.ToInt32(hex.TrimStart('#'), 16);

        static string Avg(IEnumerable<double> values, double none = 0) => Dec2(values.DefaultIfEmpty(none).Average());

        // --- derived compliance -------------------------------------------------------------
        JObject Indicador(string modelo, string id) => T("indicadores", modelo).FirstOrDefault(i => S(i, "id") == id);

        static double PeriodoPct(JToken p) => D(p, "meta") == 0 ? 0 : R2(D(p, "real") * 100 / D(p, "meta"));

        static JToken PeriodoActual(JObject ind) => ind["periodos"].FirstOrDefault(p => S(p, "id") == S(ind, "actual"));

        static double IndicadorCump(JObject ind)
        {
            var p = PeriodoActual(ind);
            return p == null ? 0 : PeriodoPct(p);
        }

        double ObjetivoCump(string modelo, string id)
        {
            var inds = T("indicadores", modelo).Where(i => i["objetivos"].Any(o => o.ToString() == id)).ToList();
            if (inds.Count > 0)
            {
                return R2(inds.Average(IndicadorCump));
            }
            var hijos = T("objetivos", modelo).Where(o => S(o, "IDPADRE") == id).ToList();
            return hijos.Count == 0 ? 0 : R2(hijos.Average(h => ObjetivoCump(modelo, S(h, "ID"))));
        }

        double ModeloCump(string modelo) => R2(T("objetivos", modelo).Where(o => S(o, "IDPADRE") == "0")
            .Select(o => ObjetivoCump(modelo, S(o, "ID"))).DefaultIfEmpty(0).Average());

        double TareaCump(JObject t)
        {
            var hijos = T("tareas").Where(h => S(h, "plan") == S(t, "plan") && S(h, "padre") == S(t, "id")).ToList();
            return hijos.Count == 0 ? D(t, "cumplimiento") : R2(hijos.Average(TareaCump));
        }

        double PlanCump(string plan) => R2(T("tareas").Where(t => S(t, "plan") == plan && S(t, "padre") == "0")
            .Select(TareaCump).DefaultIfEmpty(0).Average());

        double PresupuestoCump(JObject p)
        {
            double tot = p["cuentas"].Sum(c => Total(c)), real = p["cuentas"].Sum(c => D(c, "real"));
            return tot == 0 ? 0 : R2(real * 100 / tot);
        }

        static double Total(JToken c) => D(c, "inicial") + D(c, "aumento") - D(c, "disminucion");

        // Amounts as the back end shows them: "₡1.500.000,00".
        static string Money(string sym, double v) => sym + v.ToString("#,0.00", Inv).Replace(",", "_").Replace(".", ",").Replace("_", ".");

        // Seguridad: the most specific row for (group, type, operation, reference) wins.
        bool Permite(string grupo, string tipo, string op, string referencia)
        {
            JObject best = null;
            int score = -1;
            foreach (var r in T("seguridad").Where(r => S(r, "grupo") == grupo))
            {
                if ((r["tipo"] != null && S(r, "tipo") != tipo) || (r["op"] != null && S(r, "op") != op) || (r["ref"] != null && S(r, "ref") != referencia))
                {
                    continue;
                }
                int sc = (r["tipo"] != null ? 1 : 0) + (r["op"] != null ? 1 : 0) + (r["ref"] != null ? 1 : 0);
                if (sc > score)
                {
                    score = sc;
                    best = r;
                }
            }
            return best != null && (bool)best["valor"];
        }

        // --- session ------------------------------------------------------------------------
        JObject Usuario(string login) => T("usuarios").FirstOrDefault(u => string.Equals(S(u, "login"), login, StringComparison.OrdinalIgnoreCase));

        string LoginApp(Form f)
        {
            var u = Usuario(f["V_s_Usuario"]);
            if (u == null || S(u, "password") != f["V_s_Password"])
            {
                return J(new { Pp_l_IdGrupo = "", Pp_l_IdUsuario = "", Pp_s_Usuario = f["V_s_Usuario"], Pp_l_Administrador = "0", Pp_l_IdModelo = "", Pp_s_Error = "Usuario o contraseña incorrectos.", Pp_s_Licencia = "" });
            }
            return J(new { Pp_l_IdGrupo = S(u, "grupo"), Pp_l_IdUsuario = S(u, "id"), Pp_s_Usuario = S(u, "login"), Pp_l_Administrador = S(u, "administrador"), Pp_l_IdModelo = S(u, "modelo"), Pp_s_Error = "", Pp_s_Licencia = S(Store, "licencia") });
        }

        string CerrarSession(Form f) => X("OK");

        string ActualizarClaveUsuario_App(Form f)
        {
            var u = T("usuarios").FirstOrDefault(x => S(x, "id") == f["v_l_IdUsuario"]) ?? Usuario(f["v_s_Usuario"]);
            if (u == null)
            {
                return X("El usuario no existe.");
            }
            if (S(u, "password") != f["v_s_ClaveActual"])
            {
                return X("La contraseña actual no es correcta.");
            }
            if (f["v_s_NuevaClave"] == "")
            {
                return X("La nueva contraseña no puede estar vacía.");
            }
            u["password"] = f["v_s_NuevaClave"];
            return X("");
        }
    }
}
