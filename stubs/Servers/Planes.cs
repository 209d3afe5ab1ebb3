// Stand-in for the company's back end: action plans and their task trees.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        const string CamposSeguridadTareas = "Nombre CambiaCumplimiento FechaIniReal FechaFinReal FechaIniEstimada FechaFinEstimada Peso Presupuestado Ejecutado Hito Predecesoras Recursos Estados Presupuestos CamposAdicionales Notas Catalogos Padre";

        object PlanFila(string m, JObject p)
        {
            string id = S(p, "id");
            double c = PlanCump(id);
            return new
            {
                IdPlan = id, Plan_Accion = S(p, "nombre"), Inicio = Date(S(p, "inicio")), Fin = Date(S(p, "fin")), Cumplimiento = c, COLOR = ColorInt(Color(m, c)), ColorHexa = Color(m, c),
                IDOBJETO = p["objetivos"].FirstOrDefault()?.ToString() ?? "0", Presupuestos = T("presupuestos", m).Count(b => b["vinculos"].Any(v => S(v, "tipo") == "4" && S(v, "ref") == id)),
                Responsables = T("asignaciones").Count(a => S(a, "tipo") == "4" && S(a, "ref") == id), CamposAdicionales = T("valores", m).Count(v => S(v, "tipo") == "4" && S(v, "ref") == id),
                IDCATPADRE = S(p, "cat"), TIPO = "1", CountCatHijos = "0", CountPlanesHijos = "0", PESO = S(p, "peso"), Timestamp = S(p, "timestamp")
            };
        }

        string Obtiene_Planes_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), r = f.Id("v_l_IdReferencia"), tipo = f.Id("v_l_Tipo");
            var planes = T("planes", m).ToList();
            var rows = new List<object>();
            if (r == "0")
            {
                foreach (var (c, cats, items) in Categorias("plan", m, planes))
                {
                    rows.Add(new
                    {
                        IdPlan = S(c, "id"), Plan_Accion = S(c, "nombre"), Inicio = "", Fin = "", Cumplimiento = 0, COLOR = 0, ColorHexa = "#FFFFFF", IDOBJETO = "0", Presupuestos = 0,
                        Responsables = 0, CamposAdicionales = 0, IDCATPADRE = S(c, "padre"), TIPO = "0", CountCatHijos = cats, CountPlanesHijos = items, PESO = "", Timestamp = ""
                    });
                }
                rows.AddRange(planes.Select(p => PlanFila(m, p)));
                return J(new { Planes = rows, ResponsablesPlanes = new object[0], TelefonosPlanes = new object[0] });
            }
            var key = tipo == "2" ? "objetivos" : tipo == "3" ? "indicadores" : null;
            rows.AddRange(planes.Where(p => key == null ? S(p, "id") == r : p[key].Any(x => x.ToString() == r)).Select(p => PlanFila(m, p)));
            if (key != null)
            {
                return J(new { Planes = rows });
            }
            var rs = Resps(m, "4", r);
            return J(new { Planes = rows, ResponsablesPlanes = rs.Count == 0 ? null : rs, TelefonosPlanes = Tels(m, "4", r) });
        }

        static string Dias(double d) => Math.Max(0, Math.Round(d)).ToString("0", Inv) + ".00";

        string Obtiene_TareasPlanes_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), plan = f.Id("v_l_IdPlan"), padre = f["v_l_IdTareaPadre"], tarea = f.Id("v_l_IdTarea"), grupo = f.Id("v_l_IdGrupo");
            var all = T("tareas").Where(t => S(t, "plan") == plan).ToList();
            var sel = tarea != "0" ? all.Where(t => S(t, "id") == tarea).ToList() : padre == "-1" || padre == "" ? all : all.Where(t => S(t, "padre") == padre).ToList();
            var tareas = sel.Select(t =>
            {
                string id = S(t, "id");
                double c = TareaCump(t);
                DateTime ini = (DateTime)t["inicio"], fin = (DateTime)t["fin"], finEst = (DateTime)t["finEst"];
                return new
                {
                    IdPlan = int.Parse(plan), IdTarea = id, Tarea = S(t, "nombre"), Cumplimiento = Dec2(c), COLOR = ColorInt(Color(m, c)), ColorHexa = Color(m, c), Inicio = ini, Fin = fin,
                    InicioEstimada = t["inicioEst"], FinEstimada = finEst, Duracion = Dias((fin - ini).TotalDays), Atraso = Dias((fin - finEst).TotalDays), IDPadre = S(t, "padre"),
                    CantHijos = all.Count(h => S(h, "padre") == id).ToString(),
                    Presupuestos = T("presupuestos", m).Count(b => b["vinculos"].Any(v => S(v, "tipo") == "20" && S(v, "ref") == id)).ToString(),
                    CamposAdicionales = T("valores", m).Count(v => S(v, "tipo") == "20" && S(v, "ref") == plan && S(v, "reg") == id).ToString(),
                    NOTA = S(t, "nota"), PESO = S(t, "peso"), CAMPOSTAMP = S(t, "stamp")
                };
            }).ToList();
            var resps = new List<Dictionary<string, object>>();
            var tels = new List<Dictionary<string, object>>();
            var seg = new List<Dictionary<string, object>>();
            foreach (var t in sel)
            {
                string id = S(t, "id");
                foreach (var r in Resps(m, "20", id))
                {
                    r["IDPLAN"] = plan;
                    r["IdTarea"] = id;
                    resps.Add(r);
                }
                foreach (var x in Tels(m, "20", id))
                {
                    x["IDReferencia2"] = int.Parse(plan);
                    tels.Add(x);
                }
                var s = T("seguridadTareas").Where(x => S(x, "grupo") == grupo && (x["tarea"] == null || S(x, "tarea") == id)).OrderBy(x => x["tarea"] == null).FirstOrDefault();
                var d = new Dictionary<string, object> { ["ID_PLAN"] = int.Parse(plan), ["ID_TAREA"] = int.Parse(id), ["ID_GRUPO"] = int.Parse(grupo) };
                var names = CamposSeguridadTareas.Split(' ');
                for (int i = 0; i < names.Length; i++)
                {
                    d[names[i]] = s != null && S(s, "flags")[i] == '1';
                }
                seg.Add(d);
            }
            return J(new { Tareas = tareas, ResponsablesTareas = resps, TelefonosTareas = tels, SeguridadTareas = seg });
        }

        // Keeps the time of day of the stored value, takes the date from the form.
        static string NewDate(JToken old, string value, string format)
        {
            var t = (DateTime)old;
            return (DateTime.TryParseExact(value, format == "" ? "dd/MM/yyyy" : format, Inv, DateTimeStyles.None, out var d) ? d.Date + t.TimeOfDay : t).ToString("s", Inv);
        }

        string EditarTareas_App(Form f)
        {
            var t = T("tareas").FirstOrDefault(x => S(x, "plan") == f.Id("v_l_IdPlan") && S(x, "id") == f.Id("v_l_IdTarea"));
            if (t == null)
            {
                return X("Tareas - Editar Datos: La tarea no existe.");
            }
            if (S(t, "stamp") != f["v_s_TIMESTAMP"])
            {
                return X("Tareas - Editar Datos: No es posible guardar los cambios realizados, ya que el registro fue modificado por otro usuario.");
            }
            if (double.TryParse(f["v_l_Porcentaje"], NumberStyles.Float, Inv, out var pct))
            {
                t["cumplimiento"] = Math.Clamp(pct, 0, 100);
            }
            t["inicio"] = NewDate(t["inicio"], f["v_dt_FechaInicial"], f["v_s_FormatoFecha"]);
            t["fin"] = NewDate(t["fin"], f["v_dt_FechaFinal"], f["v_s_FormatoFecha"]);
            t["nota"] = f["v_s_Notas"];
            t["stamp"] = NewStamp();
            return X(S(t, "stamp"));
        }
    }
}
