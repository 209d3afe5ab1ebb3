// Stand-in for the company's back end: organisations, models and objectives ("Objetos").
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        JObject Responsable(string modelo, string id) => T("responsables", modelo).FirstOrDefault(r => S(r, "id") == id);

        // Assignments of responsables to one object, as the RESP rows of the object replies.
        List<Dictionary<string, object>> Resps(string modelo, string tipo, string referencia)
        {
            var list = new List<Dictionary<string, object>>();
            foreach (var a in T("asignaciones").Where(a => S(a, "tipo") == tipo && S(a, "ref") == referencia))
            {
                var r = Responsable(modelo, S(a, "resp"));
                if (r == null)
                {
                    continue;
                }
                var rol = T("roles", modelo).FirstOrDefault(x => S(x, "id") == S(a, "rol"));
                list.Add(new Dictionary<string, object>
                {
                    ["RES_IDRESPONSABLE"] = S(r, "id"), ["RSP_IDROL"] = S(a, "rol"), ["RESPONSABLE"] = S(r, "nombre"),
                    ["TELEFONOS"] = string.Join(", ", r["telefonos"].Select(t => "(" + S(t, "CodArea") + ") " + S(t, "Telefono"))),
                    ["CORREOS"] = S(r, "correos"), ["ROL"] = rol == null ? "" : S(rol, "descripcion"), ["PESO"] = D(a, "peso"),
                    ["CUMPLIMIENTO"] = Dec2(CumplimientoDe(modelo, tipo, referencia)), ["COMENTARIOS"] = S(a, "comentarios"), ["UNIDADTIEMPO"] = S(a, "unidad"),
                    ["FECHAINICIAL"] = a["ini"] ?? "0001-01-01T00:00:00", ["FECHAFINAL"] = a["fin"] ?? "0001-01-01T00:00:00",
                    ["MOD_OPERACION"] = 0, ["ID_V"] = int.Parse(S(r, "id")), ["RSP_IDPADRE"] = 0
                });
            }
            return list;
        }

        List<Dictionary<string, object>> Tels(string modelo, string tipo, string referencia)
        {
            var list = new List<Dictionary<string, object>>();
            foreach (var a in T("asignaciones").Where(a => S(a, "tipo") == tipo && S(a, "ref") == referencia))
            {
                var r = Responsable(modelo, S(a, "resp"));
                foreach (var t in r?["telefonos"] ?? new JArray())
                {
                    list.Add(new Dictionary<string, object>
                    {
                        ["IDObjeto"] = int.Parse(referencia), ["TipoObjeto"] = int.Parse(tipo), ["IDResponsable"] = int.Parse(S(r, "id")), ["CodArea"] = S(t, "CodArea"), ["Telefono"] = S(t, "Telefono"),
                        ["Extension"] = S(t, "Extension"), ["Descripcion"] = S(t, "Descripcion"), ["IDReferencia2"] = 0,
                    });
                }
            }
            return list;
        }

        double CumplimientoDe(string modelo, string tipo, string referencia)
        {
            switch (tipo)
            {
                case "2": return ObjetivoCump(modelo, referencia);
                case "3": var i = Indicador(modelo, referencia); return i == null ? 0 : IndicadorCump(i);
                case "4": return PlanCump(referencia);
                case "16": var p = T("presupuestos", modelo).FirstOrDefault(x => S(x, "id") == referencia); return p == null ? 0 : PresupuestoCump(p);
                case "20": var t = T("tareas").FirstOrDefault(x => S(x, "id") == referencia); return t == null ? 0 : TareaCump(t);
            }
            return 0;
        }

        string Obtiene_OrgModelos_App(Form f)
        {
            var u = T("usuarios").FirstOrDefault(x => S(x, "id") == f["v_l_IdUsuario"]) ?? Usuario(f["v_s_UsuarioRel"]);
            bool global = u != null && S(u, "administrador") == "1";
            var modelos = T("modelos").Where(m => global || (u != null && m["usuarios"][S(u, "id")] != null)).ToList();
            var orgs = T("organizaciones").ToList();
            bool Contiene(string org) => modelos.Any(m => S(m, "org") == org) || orgs.Any(o => S(o, "PADRE") == org && Contiene(S(o, "ID")));
            orgs = orgs.Where(o => Contiene(S(o, "ID"))).ToList();
            double OrgCump(string org) => R2(modelos.Where(m => S(m, "org") == org).Select(m => ModeloCump(S(m, "id")))
                .Concat(orgs.Where(o => S(o, "PADRE") == org).Select(o => OrgCump(S(o, "ID")))).DefaultIfEmpty(0).Average());
            var rows = new List<object>();
            int fila = 0;
            foreach (var o in orgs)
            {
                string id = S(o, "ID");
                double c = OrgCump(id);
                string hex = Color(S(modelos.FirstOrDefault(m => S(m, "org") == id) ?? modelos.First(), "id"), c);
                rows.Add(new
                {
                    ID = id, NOMBRE = S(o, "NOMBRE"), PADRE = S(o, "PADRE"), CUMPLIMIENTO = c, COLOR = ColorInt(hex).ToString(), ColorHexa = hex, TIPO = "0", FILA = (++fila).ToString(),
                    ObjetivosHijos = "0", IndicadoresHijos = "0", PlanesHijos = "0", PresupuestosHijos = "0", TablerosHijos = "0", ReportesHijos = "0",
                    CountOrgPadre = orgs.Count(x => S(x, "PADRE") == id).ToString(), CountModPadre = modelos.Count(m => S(m, "org") == id).ToString(),
                    EditGestion = 0, OrdenObjetos = 0, administrador = global ? 1 : 0, RES_IDRESPONSABLE = ""
                });
            }
            foreach (var m in modelos)
            {
                string id = S(m, "id");
                double c = ModeloCump(id);
                var resp = T("responsables", id).FirstOrDefault(r => S(r, "login") != "" && string.Equals(S(r, "login"), u == null ? f["v_s_UsuarioRel"] : S(u, "login"), StringComparison.OrdinalIgnoreCase));
                rows.Add(new
                {
                    ID = "M" + int.Parse(id).ToString("0000"), NOMBRE = S(m, "nombre"), PADRE = S(m, "org"), CUMPLIMIENTO = c, COLOR = ColorInt(Color(id, c)).ToString(),
                    ColorHexa = Color(id, c), TIPO = "1", FILA = (++fila).ToString(),
                    ObjetivosHijos = T("objetivos", id).Count().ToString(), IndicadoresHijos = T("indicadores", id).Count().ToString(),
                    PlanesHijos = T("planes", id).Count().ToString(), PresupuestosHijos = T("presupuestos", id).Count().ToString(),
                    TablerosHijos = T("tableros", id).Count().ToString(), ReportesHijos = T("reportes", id).Count(r => S(r, "hechoNet") == "1").ToString(),
                    CountOrgPadre = "0", CountModPadre = "0", EditGestion = (int)m["editGestion"], OrdenObjetos = (int)m["orden"],
                    administrador = global ? 1 : (int)(m["usuarios"][S(u, "id")] ?? 0), RES_IDRESPONSABLE = resp == null ? "" : S(resp, "id")
                });
            }
            return J(new { Objetos = rows });
        }

        string Obtiene_Objetos_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), padre = f["v_l_IdPadre"];
            var objs = T("objetivos", m).Where(o => padre == "-1" || padre == "" || S(o, "IDPADRE") == padre).Select(o =>
            {
                string id = S(o, "ID");
                double c = ObjetivoCump(m, id);
                return new
                {
                    OBJ_IDMODELO = m, ID = id, IDPADRE = S(o, "IDPADRE"), OBJETIVO = S(o, "OBJETIVO"), NIVEL = S(o, "NIVEL"), COLOR = ColorInt(Color(m, c)).ToString(),
                    ColorHexa = Color(m, c), PORCENTAJE = c, ESTADO = S(o, "ESTADO"), HIJOS = T("objetivos", m).Count(h => S(h, "IDPADRE") == id).ToString(),
                    INDICADORES = T("indicadores", m).Count(i => i["objetivos"].Any(x => x.ToString() == id)).ToString(), IDENTIFICADOR = S(o, "IDENTIFICADOR")
                };
            });
            return J(new { Objetos = objs });
        }

        object IndicadorFila(string m, JObject i)
        {
            double c = IndicadorCump(i);
            var p = PeriodoActual(i);
            return new
            {
                IDIND = int.Parse(S(i, "id")), NOMBREIND = S(i, "nombre"), VALORREAL = p == null ? "" : S(p, "real"), VALORMETA = p == null ? "" : S(p, "meta"), CUMPINDICADOR = c,
                COLOR = ColorInt(Color(m, c)), ColorHexa = Color(m, c), UNIDADMEDIDA = S(i, "unidad"), PERIODO = p == null ? "" : S(p, "nombre"), NIVELPERIODO = S(i, "nivelPeriodo"),
                ESTADO = S(i, "estado"), IDOBJETO = int.Parse(i["objetivos"].FirstOrDefault()?.ToString() ?? "0")
            };
        }

        string Obtiene_FichaObjeto_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IdObjetivo");
            var o = T("objetivos", m).FirstOrDefault(x => S(x, "ID") == id);
            if (o == null)
            {
                return J(new { Objetos = new object[0] });
            }
            double c = ObjetivoCump(m, id);
            var inds = T("indicadores", m).Where(i => i["objetivos"].Any(x => x.ToString() == id)).ToList();
            var resps = Resps(m, "2", id);
            var obj = new
            {
                ID = int.Parse(id), CODIGOUSUARIO = S(o, "CODIGOUSUARIO"), OBJETIVO = S(o, "OBJETIVO"), CUMPLIMIENTO = c, PESO = S(o, "PESO"), COLOR = ColorInt(Color(m, c)),
                ColorHexa = Color(m, c), ESTADO = S(o, "ESTADO"), PERSPECTIVA = S(o, "PERSPECTIVA"), Indicadores = inds.Count,
                Planes = T("planes", m).Count(p => p["objetivos"].Any(x => x.ToString() == id)),
                Presupuestos = T("presupuestos", m).Count(p => p["vinculos"].Any(v => S(v, "tipo") == "2" && S(v, "ref") == id)),
                Responsables = resps.Count, CamposAdicionales = T("valores", m).Count(v => S(v, "tipo") == "2" && S(v, "ref") == id),
                Timestamp = S(o, "Timestamp"), Descripcion = S(o, "Descripcion")
            };
            var none = new object[0];
            return J(new
            {
                Objetos = new[] { obj }, Indicadores = inds.Select(i => IndicadorFila(m, i)), Responsables = resps.Count == 0 ? null : resps,
                Telefonos = Tels(m, "2", id), ResponsablesIndicador = none, TelefonosIndicador = none, Planes = none, ResponsablesPlanes = none,
                TelefonosPlanes = none, Presupuestos = none, ResponsablesPresupuestos = none, TelefonosPresupuestos = none
            });
        }

        string Obtiene_ParametrosDescripcionEtiquetas_App(Form f)
        {
            var m = T("modelos").FirstOrDefault(x => S(x, "id") == f.Id("v_l_IdModelo"));
            return J(m?["captions"] ?? new JObject());
        }
    }
}
