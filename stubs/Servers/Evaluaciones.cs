// Stand-in for the company's back end: competency evaluations (evaluations to grade, periods, people, scores).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        string EvalComp_Obtiene_EVALUACIONESCalificarXUsuario_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            var evaluador = T("responsables", m).FirstOrDefault(r => S(r, "login") != "" && string.Equals(S(r, "login"), f["v_s_UsuarioRel"], StringComparison.OrdinalIgnoreCase));
            var rows = T("evaluaciones", m).Where(e => (int)e["Tipo"] == 0 || (evaluador != null && S(e, "evaluador") == S(evaluador, "id"))).Select(e => new
            {
                Nodo = S(e, "Nodo"), Padre = S(e, "Padre"), Tipo = (int)e["Tipo"], Nombre = S(e, "Nombre"), IDUsuario = evaluador == null ? "" : S(evaluador, "login"),
                Descripcion = S(e, "Descripcion"), DTIMESTAMP = "0x00000000000C" + S(e, "Nodo").PadLeft(4, '0'), IDEVAL = (int)(e["IDEVAL"] ?? 0)
            }).ToList();
            return J(new { Table = rows.Any(r => r.Tipo == 1) ? rows : rows.Take(0).ToList() });
        }

        string EvalComp_Obtiene_PERIODOSDATOS_EVALUACION_App(Form f)
        {
            var rows = T("periodosAplicados").Where(p => S(p, "eval") == f.Id("v_l_IDEvaluacion") && S(p, "evaluador") == f.Id("v_l_IDEvaluador")).Select(p => new
            {
                PERUNION = S(p, "anno") + S(p, "periodo"), G087_IDPERIODO = (int)p["periodo"], G087_ANNO = (int)p["anno"], G087_FECHAINICIO = p["ini"], G087_FECHAFIN = p["fin"],
                G087_TIMESTAMP = S(p, "timestamp"), ESTADO = S(p, "estado"), ESTADOVAL = S(p, "estado") == "Cerrado" ? 2 : 1
            });
            return J(new { Table = rows });
        }

        string EvalComp_Obtiene_Periodos_Evaluacion_App(Form f)
        {
            var rows = T("periodosEvaluacion", f.Id("v_l_IdModelo")).Where(p => S(p, "ESTADO") == "Abierto").Select(p => new
            {
                PERIODO = (int)p["PERIODO"], ANNO = (int)p["ANNO"], NOMBRE = S(p, "NOMBRE"), ESTADO = S(p, "ESTADO"), ESTADOVAL = 1, FECHAINICIAL = p["ini"], FECHAFINAL = p["fin"],
                FECHAAPERTURA = p["apertura"], FECHACIERRE = p["cierre"], DESCRIP = S(p, "NOMBRE"), DTIMESTAMP = S(p, "DTIMESTAMP"),
                TIENEEVAL = T("periodosAplicados").Any(a => S(a, "anno") == S(p, "ANNO") && S(a, "periodo") == S(p, "PERIODO")) ? 1 : 0, LLAVE = S(p, "LLAVE")
            });
            return J(new { Table = rows });
        }

        string EvalComp_Obtiene_EVALUADOS_EVALUACION_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            var rows = T("evaluados").Where(e => S(e, "eval") == f.Id("v_l_IDEvaluacion") && S(e, "evaluador") == f.Id("v_l_IDEvaluador")).Select(e => (e, r: Responsable(m, S(e, "evaluado"))))
                .Where(x => x.r != null).Select(x => new
                {
                    IDEVALUADO = int.Parse(S(x.r, "id")), IDCUESTIONARIO = (int)x.e["cuestionario"], NOMBRECUESTIONARIO = S(x.e, "nombreCuestionario"), NOMBRE = S(x.r, "nombre"),
                    IDPUESTO = int.Parse(S(x.r, "idPuesto")), Picture = f["v_b_RecuperaImagen"] == "true" ? FileBase64(S(x.r, "foto")) : "", AUTOEVAL = 0, COLEGAS = 1, CLIENTES = 0,
                    COLABORADORES = 0, JEFES = 0, OBSERVACIONES = S(Observaciones(f) ?? new JObject(), "texto")
                });
            return J(new { Table = rows });
        }

        // Observations of an evaluator on one evaluation period.
        JObject Observaciones(Form f) => T("observaciones").FirstOrDefault(o => S(o, "eval") == f.Id("v_l_IDEvaluacion") && S(o, "evaluador") == f.Id("v_l_IDEvaluador")
            && S(o, "anno") == f.Id("v_l_Anno") && S(o, "mes") == f.Id("v_l_Mes"));

        string EvalComp_IncorporaObservacionesEvaluacion(Form f)
        {
            if (Cerrado(f))
            {
                return X("El período de evaluación está cerrado.");
            }
            var o = Observaciones(f);
            if (o == null)
            {
                ((JArray)Store["observaciones"]).Add(o = new JObject { ["eval"] = f.Id("v_l_IDEvaluacion"), ["evaluador"] = f.Id("v_l_IDEvaluador"), ["anno"] = f.Int("v_l_Anno"), ["mes"] = f.Int("v_l_Mes") });
            }
            o["texto"] = f["v_s_Observaciones"];
            return X("");
        }

        Dictionary<string, object> Escalas(JToken e, Dictionary<string, object> d)
        {
            var esc = e?["escalas"] ?? new JArray();
            for (int i = 1; i <= 5; i++)
            {
                d["VALORESCALA" + i] = i <= esc.Count() ? i + "-" + esc[i - 1] : i + "-";
            }
            d["ESCALASMOSTRAR"] = esc.Count();
            return d;
        }

        // Scores of one evaluation sheet: (evaluation, evaluator, evaluated, year, month).
        bool Hoja(JObject p, Form f) => S(p, "eval") == f.Id("v_l_IDEvaluacion") && S(p, "evaluador") == f.Id("v_l_IDEvaluador") && S(p, "evaluado") == f.Id("v_l_IDEvaluado")
            && S(p, "anno") == f.Id("v_l_Anno") && S(p, "mes") == f.Id("v_l_Mes");

        string EvalComp_Obtiene_Competencias_Evaluado_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            if (f["v_l_Operacion"] == "0" && !T("periodosAplicados").Any(p => S(p, "eval") == f.Id("v_l_IDEvaluacion") && S(p, "evaluador") == f.Id("v_l_IDEvaluador")
                && S(p, "anno") == f.Id("v_l_Anno") && S(p, "periodo") == f.Id("v_l_Mes")))
            {
                var us = new CultureInfo("en-US");
                var pe = T("periodosEvaluacion", m).FirstOrDefault(p => S(p, "ANNO") == f.Id("v_l_Anno") && S(p, "PERIODO") == f.Id("v_l_Mes"));
                string Fecha(string k, string def) => DateTime.TryParse(f[k], us, DateTimeStyles.None, out var d) ? d.ToString("s", Inv) : def;
                ((JArray)Store["periodosAplicados"]).Add(new JObject
                {
                    ["eval"] = f.Id("v_l_IDEvaluacion"), ["evaluador"] = f.Id("v_l_IDEvaluador"), ["anno"] = f.Int("v_l_Anno"), ["periodo"] = f.Int("v_l_Mes"),
                    ["ini"] = Fecha("v_dt_FechaInicial", pe == null ? "2026-01-01T00:00:00" : S(pe, "ini")), ["fin"] = Fecha("v_dt_FechaFinal", pe == null ? "2026-12-31T00:00:00" : S(pe, "fin")),
                    ["estado"] = "Abierto", ["timestamp"] = NewStamp()
                });
            }
            var r = Responsable(m, f.Id("v_l_IDEvaluado"));
            var e = Elite(m);
            int n = 0;
            var rows = r == null ? new List<Dictionary<string, object>>() : CompetenciasDe(m, r).Select(x =>
            {
                int comp = (int)x.comp["id"], nivel = (int)x.meta;
                var p = T("puntuaciones").FirstOrDefault(s => Hoja(s, f) && (int)s["comp"] == comp);
                int esc = p == null ? 0 : (int)D(p, "escala");
                return Escalas(e, new Dictionary<string, object>
                {
                    ["NUMROW"] = ++n, ["IDCOMPETENCIA"] = comp, ["NOMBRECOMPETENCIA"] = S(x.comp, "nombre"), ["IDNIVELCOMP"] = nivel, ["POREVALUAR"] = (int)x.comp["porConductas"],
                    ["DESCSUPERIOR"] = S(x.comp, "superior"), ["IDSUPERIOR"] = S(x.comp, "idSuperior"), ["IDNIVEL"] = nivel, ["PESO"] = x.peso.ToString(Inv), ["TIENEVALOR"] = esc > 0 ? 1 : 0,
                    ["ESCALA"] = esc, ["COMENTARIOS"] = p == null ? "" : S(p, "comentario"), ["IDCUESTIONARIO"] = f.Int("v_l_IDCuestionario"),
                    ["VALCONDUCTAS"] = T("puntuacionesConducta").Count(s => Hoja(s, f) && (int)s["comp"] == comp && D(s, "escala") > 0), ["NIVEL"] = Escala(e, nivel),
                    ["COLOR"] = ColorEscala(e, esc > 0 ? esc : nivel)
                });
            }).ToList();
            return J(new { Table = rows });
        }

        string EvalComp_Obtiene_Conductas_Competencias_Evaluado_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            var c = T("competencias", m).FirstOrDefault(x => S(x, "id") == f.Id("v_l_Competencia"));
            var e = Elite(m);
            int n = 0;
            var rows = (c?["conductas"] ?? new JArray()).Select(b =>
            {
                var p = T("puntuacionesConducta").FirstOrDefault(s => Hoja(s, f) && S(s, "comp") == S(c, "id") && S(s, "conducta") == S(b, "id"));
                int esc = p == null ? 0 : (int)D(p, "escala"), nivel = (int)b["nivel"];
                return Escalas(e, new Dictionary<string, object>
                {
                    ["NUMROW"] = ++n, ["IDCONDUCTA"] = (int)b["id"], ["NOMBRECONDUCTA"] = S(b, "nombre"), ["G117_IDNIVEL"] = nivel, ["G117_PESO"] = D(b, "peso"),
                    ["TIENEVALOR"] = esc > 0 ? 1 : 0, ["ESCALA"] = esc, ["NIVEL"] = Escala(e, nivel), ["COLOR"] = ColorEscala(e, esc > 0 ? esc : nivel)
                });
            }).ToList();
            return J(new { Table = rows });
        }

        JObject Puntuacion(string table, Form f, string comp, string conducta = null)
        {
            var p = T(table).FirstOrDefault(s => Hoja(s, f) && S(s, "comp") == comp && (conducta == null || S(s, "conducta") == conducta));
            if (p == null)
            {
                p = new JObject
                {
                    ["eval"] = f.Id("v_l_IDEvaluacion"), ["evaluador"] = f.Id("v_l_IDEvaluador"), ["evaluado"] = f.Id("v_l_IDEvaluado"), ["anno"] = f.Int("v_l_Anno"),
                    ["mes"] = f.Int("v_l_Mes"), ["comp"] = int.Parse(comp), ["escala"] = 0, ["comentario"] = ""
                };
                if (conducta != null)
                {
                    p["conducta"] = int.Parse(conducta);
                }
                ((JArray)Store[table]).Add(p);
            }
            return p;
        }

        bool Cerrado(Form f) => T("periodosAplicados").Any(p => S(p, "eval") == f.Id("v_l_IDEvaluacion") && S(p, "evaluador") == f.Id("v_l_IDEvaluador")
            && S(p, "anno") == f.Id("v_l_Anno") && S(p, "periodo") == f.Id("v_l_Mes") && S(p, "estado") == "Cerrado");

        string EvalComp_IncorporaCompetenciasEvaluacion(Form f)
        {
            if (Cerrado(f))
            {
                return X("El período de evaluación está cerrado.");
            }
            string[] comps = f["v_s_ListCompetencias"].Split(';'), escalas = f["v_s_ListEscalasCompetencia"].Split(';'), coms = f["v_s_ListComentarioEscala"].Split(';');
            for (int i = 0; i < comps.Length; i++)
            {
                if (comps[i] == "")
                {
                    continue;
                }
                var p = Puntuacion("puntuaciones", f, comps[i]);
                p["escala"] = i < escalas.Length && int.TryParse(escalas[i], out var v) ? v : 0;
                p["comentario"] = i < coms.Length ? coms[i] : "";
            }
            return X("");
        }

        string EvalComp_IncorporaComportamientosEvaluacion(Form f)
        {
            if (Cerrado(f))
            {
                return X("El período de evaluación está cerrado.");
            }
            string comp = f.Id("v_l_Competencia");
            string[] cs = f["v_s_ListConductas"].Split(';'), escalas = f["v_s_ListEscalasConducta"].Split(';'), pesos = f["v_s_ListPesosConducta"].Split(';');
            double suma = 0, peso = 0;
            for (int i = 0; i < cs.Length; i++)
            {
                if (cs[i] == "")
                {
                    continue;
                }
                int v = i < escalas.Length && int.TryParse(escalas[i], out var x) ? x : 0;
                Puntuacion("puntuacionesConducta", f, comp, cs[i])["escala"] = v;
                double w = i < pesos.Length && double.TryParse(pesos[i].Replace(',', '.'), NumberStyles.Float, Inv, out var y) ? y : 1;
                if (v > 0)
                {
                    suma += v * w;
                    peso += w;
                }
            }
            Puntuacion("puntuaciones", f, comp)["escala"] = peso == 0 ? 0 : (int)Math.Round(suma / peso, MidpointRounding.AwayFromZero);
            return X("");
        }
    }
}
