// Stand-in for the company's back end and web pages: reports, dashboards, cubes, rich-text fields,
// served as small HTML pages made from the store (dashboard elements call back into the app), and the
// vendor's online help page.
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        IEnumerable<object> Arbol(string clase, string m, string table, Func<JObject, string, string, string, string, object> fila)
        {
            var items = T(table, m).ToList();
            foreach (var (c, cats, n) in Categorias(clase, m, items))
            {
                yield return fila(c, S(c, "id"), S(c, "padre"), "0", cats + "|" + n);
            }
            foreach (var i in items)
            {
                yield return fila(i, S(i, "id"), S(i, "cat"), "1", "0|0");
            }
        }

        string Obtiene_Reportes_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            return J(new
            {
                Reportes = Arbol("rep", m, "reportes", (r, id, padre, tipo, counts) => new
                {
                    MODELO = m, ID = id, NODO = S(r, "nombre"), IDPADRE = padre, TIPO = tipo, COLORXAM = "#FFFFFF", CountCatHijos = counts.Split('|')[0],
                    CountReportesHijos = counts.Split('|')[1], RPT_HECHONET = tipo == "0" ? "1" : S(r, "hechoNet"), Puesto = S(r, "puesto")
                })
            });
        }

        string Obtiene_Tableros_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            return J(new
            {
                Tableros = Arbol("tab", m, "tableros", (r, id, padre, tipo, counts) => new
                {
                    MODELO = m, ID = id, NODO = S(r, "nombre"), IDPADRE = padre, TIPO = tipo, COLORXAM = "#FFFFFF", CountCatHijos = counts.Split('|')[0], CountTableroHijos = counts.Split('|')[1]
                })
            });
        }

        string Obtiene_Cubos_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            return J(new { Table = Arbol("cubo", m, "cubos", (r, id, padre, tipo, counts) => new { Nodo = id, Padre = padre, Nombre = S(r, "nombre"), Tipo = int.Parse(tipo) }) });
        }

        // --- pages -------------------------------------------------------------------------
        static string E(object s) => (s?.ToString() ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

        static string Tabla(IEnumerable<string> head, IEnumerable<IEnumerable<object>> rows) =>
            "<table border=\"1\"><tr>" + string.Concat(head.Select(h => "<th>" + E(h) + "</th>")) + "</tr>"
            + string.Concat(rows.Select(r => "<tr>" + string.Concat(r.Select(c => "<td>" + E(c) + "</td>")) + "</tr>")) + "</table>";

        // The vendor's online help (docs.example), opened by the app's Ayuda.
        const string HelpPage = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Ayuda</title></head><body><h1>Introducción a la aplicación móvil</h1>"
            + "<p>Ingrese con los datos de conexión de Configuración, elija una organización y un modelo, y consulte sus objetos, indicadores, planes de acción, presupuestos, tableros, reportes y cubos.</p>"
            + "<p>El Panel de Responsable reúne sus indicadores, actividades, tareas y competencias.</p></body></html>";

        async Task Page(HttpContext c)
        {
            var q = c.Request.Query;
            string path = c.Request.Path.Value, page = path.Substring(path.LastIndexOf('/') + 1).ToLowerInvariant(), title, body;
            Console.WriteLine("[server] GET " + page);
            lock (gate)
            {
                (title, body) = page switch
                {
                    "wfrmfieldtextrichapp.aspx" => CampoPage(q),
                    "wfrmreportevista.aspx" => ReportePage(q["IDMODELO"], q["IDREPORTE"]),
                    "wfrmviewdashb.aspx" => TableroPage(q["IdModelo"], q["dashboardId"]),
                    "wfrmvisualizacioncubo.aspx" => CuboPage(q["IdModelo"], q["IdCubo"]),
                    _ => (null, null)
                };
            }
            if (title == null)
            {
                c.Response.StatusCode = 404;
                return;
            }
            c.Response.ContentType = "text/html; charset=utf-8";
            await c.Response.WriteAsync("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + E(title) + "</title></head><body><h1>" + E(title) + "</h1>" + body + "</body></html>");
        }

        (string, string) CampoPage(IQueryCollection q)
        {
            string m = q["IdModelo"], tipo = q["TipoCampoAdicional"], id = q["IdCampoAdicional"];
            var et = T("etiquetas", m).FirstOrDefault(e => S(e, "id") == id);
            var v = T("valores", m).FirstOrDefault(x => S(x, "tipo") == tipo && S(x, "ref") == q["IdReferencia"] && S(x, "reg") == (q["IdRegistro"].ToString() == "" ? "0" : q["IdRegistro"].ToString())
                && S(x, "etiqueta") == id);
            return et == null ? (null, null) : (S(et, "etiqueta"), "<div>" + (v == null ? "" : S(v, "valor")) + "</div>");
        }

        (string, string) ReportePage(string m, string id)
        {
            var r = T("reportes", m).FirstOrDefault(x => S(x, "id") == id);
            if (r == null)
            {
                return (null, null);
            }
            var body = S(r, "contenido") switch
            {
                "indicadores" => Tabla(new[] { "Indicador", "Período", "Real", "Meta", "Cumplimiento" }, T("indicadores", m).Select(i =>
                {
                    var p = PeriodoActual(i);
                    return new object[] { S(i, "nombre"), S(p, "nombre"), S(p, "real"), S(p, "meta"), Pct(IndicadorCump(i)) };
                })),
                "planes" => Tabla(new[] { "Plan", "Tarea", "Inicio", "Fin", "Cumplimiento" }, T("planes", m).SelectMany(p => new[] { new object[] { S(p, "nombre"), "", Date(S(p, "inicio")), Date(S(p, "fin")), Pct(PlanCump(S(p, "id"))) } }
                    .Concat(T("tareas").Where(t => S(t, "plan") == S(p, "id")).Select(t => new object[] { "", S(t, "nombre"), Date(S(t, "inicio")), Date(S(t, "fin")), Pct(TareaCump(t)) })))),
                _ => Tabla(new[] { "Presupuesto", "Moneda", "Cumplimiento" }, T("presupuestos", m).Select(p => new object[] { S(p, "nombre"), S(p, "moneda"), Pct(PresupuestoCump(p)) }))
            };
            return (S(r, "nombre"), "<p>" + E(ModeloNombre(m)) + "</p>" + body);
        }

        (string, string) TableroPage(string m, string id)
        {
            var t = T("tableros", m).FirstOrDefault(x => S(x, "id") == id);
            if (t == null)
            {
                return (null, null);
            }
            var sb = new StringBuilder("<script>function invokeCSharpAction(data){window.jsBridge&&window.jsBridge.invokeAction(data);}</script><ul>");
            foreach (var el in t["elementos"])
            {
                string tipo = el[0].ToString(), obj = el[1].ToString();
                string text = tipo switch
                {
                    "1" => "Árbol de objetos",
                    "2" => "Objeto: " + Nombre(m, tipo, obj),
                    "3" => "Indicador: " + Nombre(m, tipo, obj),
                    "4" => "Plan: " + Nombre(m, tipo, obj),
                    _ => "Presupuesto: " + Nombre(m, tipo, obj)
                };
                if (tipo != "1")
                {
                    text += " (" + Pct(CumplimientoDe(m, tipo, obj)) + ")";
                }
                sb.Append("<li><a href=\"#\" onclick=\"invokeCSharpAction('" + m + "," + tipo + "," + obj + "')\">" + E(text) + "</a></li>");
            }
            return (S(t, "nombre"), sb.Append("</ul>").ToString());
        }

        (string, string) CuboPage(string m, string id)
        {
            var c = T("cubos", m).FirstOrDefault(x => S(x, "id") == id);
            if (c == null)
            {
                return (null, null);
            }
            var body = S(c, "contenido") == "periodos"
                ? Tabla(new[] { "Indicador", "Período", "Real", "Meta", "%" }, T("indicadores", m).SelectMany(i => i["periodos"].Select(p => new object[] { S(i, "nombre"), S(p, "nombre"), S(p, "real"), S(p, "meta"), Pct(PeriodoPct(p)) })))
                : Tabla(new[] { "Presupuesto", "Año", "Período", "Cuenta", "Total", "Real" }, T("presupuestos", m).SelectMany(p => p["cuentas"].Select(a => new object[]
                    { S(p, "nombre"), S(a, "ano"), S(a, "periodo"), S(a, "cuenta"), Money(S(p, "simbolo"), Total(a)), Money(S(p, "simbolo"), D(a, "real")) })));
            return (S(c, "nombre"), body);
        }
    }
}
