// Stand-in for the company's back end: the responsable's panel (pending items, compliance, agenda activities, competencies).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        static string Pct(double d) => Dec2(d) + "%";

        string ModeloNombre(string m) => S(T("modelos").FirstOrDefault(x => S(x, "id") == m) ?? new JObject(), "nombre");

        string Rol(string m, JToken a) => S(T("roles", m).FirstOrDefault(r => S(r, "id") == S(a, "rol")) ?? new JObject(), "descripcion");

        string Obtiene_FichaResponsable_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IdResponsable"), user = f["v_s_UsuarioRel"];
            bool img = f["v_b_ObtieneImagen"].Equals("true", StringComparison.OrdinalIgnoreCase);
            var rows = T("responsables", m).Where(r => id != "0" ? S(r, "id") == id : user != "" && string.Equals(S(r, "login"), user, StringComparison.OrdinalIgnoreCase)).Select(r => new
            {
                ID = S(r, "id"), Identificacion = S(r, "identificacion"), Nombre = S(r, "nombre"), Imagen = img ? FileBase64(S(r, "foto")) : "", Puesto = S(r, "puesto"),
                IdPuesto = S(r, "idPuesto"), Dependencia = S(r, "dependencia")
            });
            return J(new { Responsables = rows });
        }

        IEnumerable<JObject> Asignaciones(string resp, string tipo) => T("asignaciones").Where(a => S(a, "resp") == resp && S(a, "tipo") == tipo);

        // Latest score (average of its evaluators) of one competency of a person, and the average over all periods.
        (double ultima, double promedio, int periodos) Puntaje(string resp, int comp)
        {
            var per = T("puntuaciones").Where(p => S(p, "evaluado") == resp && (int)p["comp"] == comp && D(p, "escala") > 0)
                .GroupBy(p => (int)p["anno"] * 100 + (int)p["mes"]).OrderBy(g => g.Key).Select(g => g.Average(p => D(p, "escala"))).ToList();
            return per.Count == 0 ? (0, 0, 0) : (R2(per.Last()), R2(per.Average()), per.Count);
        }

        List<(JObject comp, double meta, double peso, bool puesto)> CompetenciasDe(string m, JObject r)
        {
            var puesto = T("puestos", m).FirstOrDefault(p => S(p, "id") == S(r, "idPuesto"));
            var list = (puesto?["competencias"] ?? new JArray()).Select(pc => (T("competencias", m).First(c => (int)c["id"] == (int)pc["comp"]), D(pc, "nivel"), D(pc, "peso"), true)).ToList();
            foreach (var c in T("competencias", m).Where(c => list.All(l => l.Item1 != c) && Puntaje(S(r, "id"), (int)c["id"]).periodos > 0))
            {
                list.Add((c, 0, 0, false));
            }
            return list;
        }

        string Obtiene_EntidadesResponsable_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IdResponsable"), mn = ModeloNombre(m);
            var r = Responsable(m, id);
            var tareas = Asignaciones(id, "20").Select(a => (a, t: T("tareas").FirstOrDefault(t => S(t, "id") == S(a, "ref")))).Where(x => x.t != null).Select(x =>
            {
                var (a, t) = x;
                double c = TareaCump(t);
                string plan = S(t, "plan");
                return new
                {
                    IdentUnico = "T" + plan + "-" + S(t, "id"), FechaInicial = t["inicio"], FechaFinal = t["fin"], Cumplimiento = c, PorcCumplimiento = Pct(c), PESO = (int)D(a, "peso"),
                    IDTarea = int.Parse(S(t, "id")), Tarea = S(t, "nombre"), IDPlan = int.Parse(plan), PlanAccion = Nombre(m, "4", plan), COLOR = ColorInt(Color(m, c)),
                    TIPOTAREA = T("tareas").Any(h => S(h, "plan") == plan && S(h, "padre") == S(t, "id")) ? "1" : "0", IDMODELO = int.Parse(m), MODELONAME = mn,
                    PorcCumplimientoResp = Pct(c), CumplimientoResp = c, IDROL = (int)a["rol"], ROL = Rol(m, a), COLORHEXA = Color(m, c)
                };
            });
            var actividades = T("actividades", m).Where(x => S(x, "resp") == id).Select(x =>
            {
                double c = D(x, "porcentaje");
                return new
                {
                    IdentUnico = "A" + S(x, "id") + "-" + S(x, "interno"), FechaInicial = x["inicio"], FechaFinal = x["fin"], PorcCumplimiento = Pct(c), Cumplimiento = c, PESO = D(x, "peso"),
                    Actividad = S(x, "nombre"), IDActividad = (int)x["id"], IDInterno = (int)x["interno"], IDReferencia = (int)x["referencia"], COLOR = ColorInt(Color(m, c)),
                    NombReferencia = S(x, "agenda"), NombEntidad = "Agenda", TipoRelacion = (int)x["tipoRelacion"], ID_RESPONSABLE = int.Parse(id), NAMERESP = S(r, "nombre"),
                    IDMODELO = int.Parse(m), MODELONAME = mn, PorcCumplimientoResp = Pct(c), CumplimientoResp = c, IDROL = (int)x["rol"], ROL = Rol(m, x), PORCFAMILIA = 0, COLORHEXA = Color(m, c)
                };
            });
            var indicadores = Asignaciones(id, "3").Select(a => (a, i: Indicador(m, S(a, "ref")))).Where(x => x.i != null).Select(x =>
            {
                var (a, i) = x;
                double c = IndicadorCump(i);
                var p = PeriodoActual(i);
                return new
                {
                    IdentUnico = "I" + S(i, "id"), IDINDICADOR = int.Parse(S(i, "id")), IDENTIDAD = int.Parse(id), TIPO = 3, NOMBRE = S(i, "nombre"), IDUSUARIO = 0,
                    DESCRIPCION = S(i, "descripcion"), DTIMESTAMP = S(i, "timestamp"), PERIODO = p == null ? "" : S(p, "nombre"), CUMPLIMIENTO = c, PorcCumplimiento = Pct(c),
                    CUMPLIMIENTOVAL = Math.Min(c, 100), VALORREAL = p == null ? 0 : D(p, "real"), VALORMETA = p == null ? 0 : D(p, "meta"), COLOR = ColorInt(Color(m, c)), PESO = D(a, "peso"),
                    UNIDADMED = S(i, "unidad"), UND_NOMBRE = S(i, "unidad"), IDMODELO = int.Parse(m), NOMB_RESPONSABLE = S(r, "nombre"), MODELONAME = mn, PorcCumplimientoResp = Pct(c),
                    CumplimientoResp = c, IDROL = (int)a["rol"], ROL = Rol(m, a), PORCFAMILIA = 0, COLORHEXA = Color(m, c)
                };
            });
            var comps = r == null ? new List<object>() : CompetenciasDe(m, r).Select(x =>
            {
                var (c, meta, peso, puesto) = x;
                var (ult, prom, n) = Puntaje(id, (int)c["id"]);
                double cump = meta == 0 ? 0 : R2(Math.Min(100, ult * 100 / meta)), cprom = meta == 0 ? 0 : R2(Math.Min(100, prom * 100 / meta));
                return (object)new
                {
                    G088_IDMODELO = int.Parse(m), NOMBRECOMP = S(c, "nombre"), DESCCOMP = S(c, "descripcion"), G010_MOSTRAREVALUACION = 1, PESO = (int)peso, G088_IDFUNCIONARIO = int.Parse(id),
                    G088_IDCOMPETENCIA = (int)c["id"], PROMVALORESCALA = prom, CUMP_PROMESCALA = cprom, PERIODOS = n.ToString(), ULTIMAVALORESCALA = ult, VALOREVALUACIONESCALA = ult,
                    ULTCUMP_PROMESCALA = cump, VALORCUMP_PROMESCALA = cump, MODELONAME = mn, NotaEscala = ult, EscalaMeta = meta, CompetDelPuesto = puesto ? 1 : 0, COLORHEXA = Color(m, cump)
                };
            }).ToList();
            return J(new { Tareas = tareas, Actividades = actividades, Indicadores = indicadores, Competencias = comps });
        }

        static double Ponderado(IEnumerable<(double valor, double peso)> x)
        {
            var l = x.ToList();
            double p = l.Sum(v => v.peso);
            return l.Count == 0 ? 0 : p == 0 ? R2(l.Average(v => v.valor)) : R2(l.Sum(v => v.valor * v.peso) / p);
        }

        string Obtiene_CumplimientosResponsable_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IdResponsable");
            var r = Responsable(m, id);
            // No row for a responsable with nothing to measure (no assignments, activities or competencies).
            if (r == null || !T("asignaciones").Any(a => S(a, "resp") == id) && !T("actividades", m).Any(x => S(x, "resp") == id) && CompetenciasDe(m, r).Count == 0)
            {
                return J(new { Table1 = new object[0] });
            }
            double tar = Ponderado(Asignaciones(id, "20").Select(a => (T("tareas").FirstOrDefault(t => S(t, "id") == S(a, "ref")), a)).Where(x => x.Item1 != null).Select(x => (TareaCump(x.Item1), D(x.a, "peso"))));
            double act = Ponderado(T("actividades", m).Where(x => S(x, "resp") == id).Select(x => (D(x, "porcentaje"), D(x, "peso"))));
            double ind = Ponderado(Asignaciones(id, "3").Select(a => (Indicador(m, S(a, "ref")), a)).Where(x => x.Item1 != null).Select(x => (Math.Min(100, IndicadorCump(x.Item1)), D(x.a, "peso"))));
            double com = Ponderado(CompetenciasDe(m, r).Where(c => c.meta > 0).Select(c => (Math.Min(100, Puntaje(id, (int)c.comp["id"]).ultima * 100 / c.meta), c.peso)));
            var w = T("modelos").First(x => S(x, "id") == m)["elite"]["pesos"];
            double gen = Ponderado(new[] { (tar, D(w, "tareas")), (act, D(w, "actividades")), (ind, D(w, "indicadores")), (com, D(w, "competencias")) });
            return J(new { Table1 = new[] { new { CUMP_TAREAS = tar, CUMP_ACTIVIDADES = act, CUMP_INDICADORES = ind, CUMP_COMPETENCIAS = com, CUMP_GENERAL = gen } } });
        }

        string Obtiene_Roles_Responsables_App(Form f) =>
            J(new { Table = T("roles", f.Id("v_l_IdModelo")).Select(r => new { RRL_IDROL = (int)r["id"], RRL_DESCRIPCION = S(r, "descripcion"), RRL_ANOTACIONES = S(r, "anotaciones") }) });

        string Obtiene_ActividadesRelacion_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            var rows = T("actividades", m).Where(x => S(x, "id") == f.Id("v_l_IdActividad") && (f["v_l_IDInterno"] == "" || S(x, "interno") == f.Id("v_l_IDInterno"))).Select(x =>
            {
                double c = D(x, "porcentaje");
                var resp = Responsable(m, S(x, "resp"));
                return new
                {
                    R320_IDMODELO = int.Parse(m), R320_IDACTIVIDAD = (int)x["id"], R320_IDREFERENCIA = (int)x["referencia"], R320_TIPORELACION = (int)x["tipoRelacion"],
                    R320_IDINTERNO = (int)x["interno"], R320_IDUSUARIO = S(resp, "login"), R320_NOMBRE = S(x, "nombre"), R320_DESCRIPCION = S(x, "descripcion"), R320_CANTIDADPER = 1.0,
                    R320_PERIODICIDAD = 0, R320_PORCENTCUMP = c, R320_ESTADO = c >= 100 ? 2 : 1, R320_TIMESTAMP = S(x, "timestamp"), R320_FECHA_CREA = x["creada"],
                    R320_FECHA_MODIDICA = x["modificada"], R320_IDMONEDA = "1", R320_FECHAINICIO = x["inicio"], R320_FECHAFINAL = x["fin"], R320_COSTO = 0.0,
                    R320_EFECTIVIDAD = D(x, "efectividad"), R320_COMENTARIOS = "", R320_NIVELRELACION = 1, R320_NIVELCUMPLIMIENTO = 1, R320_PESO = D(x, "peso"), R320_IDREFERENCIA2 = 0,
                    R320_TIPORELACION2 = 0, R320_COLOR = ColorInt(Color(m, c)), R320_FECHAINICIO_ESTIMADA = x["inicioEst"], R320_FECHAFINAL_ESTIMADA = x["finEst"],
                    NombActividad = S(x, "nombre"), MONEDA = "Colones", NombReferencia = S(x, "agenda"), NombEntidad = "Agenda", COLORHEXA = Color(m, c)
                };
            });
            return J(new { Actividades = rows });
        }

        string EditarActividades_App(Form f)
        {
            var x = T("actividades", f.Id("v_l_IdModelo")).FirstOrDefault(a => S(a, "id") == f.Id("v_l_IdActividad") && (f["v_l_IDInterno"] == "" || S(a, "interno") == f.Id("v_l_IDInterno")));
            if (x == null)
            {
                return X("Actividades - Editar Datos: La actividad no existe.");
            }
            if (S(x, "timestamp") != f["v_s_Timestamp"])
            {
                return X("Actividades - Editar Datos: No es posible guardar los cambios realizados, ya que el registro fue modificado por otro usuario.");
            }
            if (double.TryParse(f["v_l_Porcentaje"], NumberStyles.Float, Inv, out var pct))
            {
                x["porcentaje"] = Math.Clamp(pct, 0, 100);
            }
            x["inicio"] = NewDate(x["inicio"], f["v_dt_FechaInicial"], f["v_s_FormatoFecha"]);
            x["fin"] = NewDate(x["fin"], f["v_dt_FechaFinal"], f["v_s_FormatoFecha"]);
            x["modificada"] = DateTime.Now.ToString("s", Inv);
            x["timestamp"] = NewStamp();
            return X(S(x, "timestamp"));
        }

        // --- competencies ------------------------------------------------------------------
        JToken Elite(string m) => T("modelos").FirstOrDefault(x => S(x, "id") == m)?["elite"];

        string Obtiene_ParametrosELITE_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            var e = Elite(m);
            if (e == null)
            {
                return J(new { Table = new object[0] });
            }
            var w = e["pesos"];
            var d = new Dictionary<string, object>
            {
                ["G000_IDMODELO"] = int.Parse(m), ["G000_ELIM_GRID_MANT"] = 0, ["G000_GRID_INIEXPANDIDO"] = 1, ["G000_FECHACREA"] = "2026-01-01T00:00:00",
                ["G000_FECHAULTMODIF"] = "2026-01-01T00:00:00", ["G000_TIMESTAMP"] = "0x00000000000A0001", ["G000_PERIODOINI"] = 1, ["G000_ANNOINI"] = 2025, ["G000_PERIODOFIN"] = 12,
                ["G000_ANNOFIN"] = 2026, ["G000_IDSUPERIORMAX"] = 0, ["G000_PORCTAREAS_NOTARESP"] = D(w, "tareas"), ["G000_PORCACTIV_NOTARESP"] = D(w, "actividades"),
                ["G000_PORCINDICAD_NOTARESP"] = D(w, "indicadores"), ["G000_PORCCOMPET_NOTARESP"] = D(w, "competencias"), ["G000_IMPORTARRESP_ACTIVIDAD"] = 0,
                ["G000_IDNIVELPERIODO"] = 1, ["G000_IDFORMULA"] = 1, ["G000_ESCALASMOSTRAR"] = S(e, "mostrar"), ["SUPERIORMAX"] = "", ["FORMULANOMBRE"] = "Promedio ponderado"
            };
            for (int i = 0; i < 5; i++)
            {
                var esc = e["escalas"];
                d["G000_COLORESCALA" + (i + 1)] = i < esc.Count() ? e["colores"][i].ToString() : "BDBDBD";
                d["G000_VALORESCALA" + (i + 1)] = i < esc.Count() ? (i + 1).ToString() : "";
                d["G000_ETIQUETAESCALA" + (i + 1)] = i < esc.Count() ? esc[i].ToString() : "";
                d["G000_DESQETIQESCALA" + (i + 1)] = i < esc.Count() ? esc[i].ToString() : "";
            }
            return J(new { Table = new[] { d } });
        }

        string NombrePeriodo(string m, int anno, int mes)
        {
            var p = T("periodosEvaluacion", m).FirstOrDefault(x => (int)x["ANNO"] == anno && (int)x["PERIODO"] == mes);
            return p == null ? mes.ToString("00") + "/" + anno : S(p, "NOMBRE");
        }

        string Obtiene_PeriodosCompetenciaResponsable_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IdResponsable");
            int comp = f.Int("m_l_IDCompetencia");
            var r = Responsable(m, id);
            double meta = r == null ? 0 : CompetenciasDe(m, r).FirstOrDefault(c => (int)c.comp["id"] == comp).meta;
            int n = 0;
            var rows = T("puntuaciones").Where(p => S(p, "evaluado") == id && (int)p["comp"] == comp && D(p, "escala") > 0).GroupBy(p => ((int)p["anno"], (int)p["mes"])).OrderBy(g => g.Key)
                .Select(g =>
                {
                    double v = R2(g.Average(p => D(p, "escala")));
                    return new
                    {
                        IDINTERNO = ++n, IDCOMPETENCIA = comp.ToString(), MES = g.Key.Item2, ANNO = g.Key.Item1, PERIODO = g.Key.Item1 + "-" + g.Key.Item2.ToString("00"),
                        PERIODONAME = NombrePeriodo(m, g.Key.Item1, g.Key.Item2), VALORCALIF = v, CUMP_PROMESCALA = meta == 0 ? 0 : R2(Math.Min(100, v * 100 / meta)),
                        COMENTARIOS = string.Join(" ", g.Select(p => S(p, "comentario")).Where(c => c != ""))
                    };
                }).ToList();
            return J(new { Periodos = rows });
        }

        string Obtiene_ComentariosXPeriodosCompetenciaResponsable_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            int anno = f.Int("m_l_Anno"), mes = f.Int("m_l_Mes");
            var rows = T("puntuaciones").Where(p => S(p, "evaluado") == f.Id("v_l_IdResponsable") && S(p, "comp") == f.Id("m_l_IDCompetencia") && (int)p["anno"] == anno && (int)p["mes"] == mes
                && S(p, "comentario") != "").Select(p => new { PERIODO = NombrePeriodo(m, anno, mes), G088_IDPERIODO = mes, G088_ANNO = anno, COMENTARIOS = S(p, "comentario") });
            return J(new { Table = rows });
        }

        string Obtiene_CompetenciasXPuesto_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), puesto = f.Id("v_l_IdPuesto");
            var p = T("puestos", m).FirstOrDefault(x => S(x, "id") == puesto);
            var e = Elite(m);
            var gente = T("responsables", m).Where(r => S(r, "idPuesto") == puesto).ToList();
            int n = 0;
            var rows = (p?["competencias"] ?? new JArray()).Select(pc =>
            {
                int comp = (int)pc["comp"], nivel = (int)pc["nivel"];
                double actual = R2(gente.Select(r => Puntaje(S(r, "id"), comp).ultima).DefaultIfEmpty(0).Average());
                return new
                {
                    NUMROW = ++n, G011_IDMODELO = int.Parse(m), G011_IDINTERNO = n, G011_IDCOMPETENCIA = comp, G011_IDNIVEL = nivel, G011_PESO = D(pc, "peso"),
                    G011_DESCRIPCION = S(p, "nombre"), G011_TIMESTAMP = "0x00000000000B000" + n, COMPETENCIA = Nombre(m, "c", comp.ToString()), NIVEL = Escala(e, nivel),
                    COLOR = ColorEscala(e, nivel), IDNIVELACTUAL = actual, NIVELBRECHA = R2(nivel - actual)
                };
            });
            return J(new { Table = rows });
        }

        static string Escala(JToken e, int nivel) => e != null && nivel >= 1 && nivel <= e["escalas"].Count() ? e["escalas"][nivel - 1].ToString() : "";

        static string ColorEscala(JToken e, int nivel) => e != null && nivel >= 1 && nivel <= e["colores"].Count() ? e["colores"][nivel - 1].ToString() : "BDBDBD";
    }
}
