// Stand-in for the company's back end: indicators, periods, ranges, additional fields, security and approval flags.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        // Catalogue categories ("C<n>", root parent "C0") of one kind with their child counts.
        IEnumerable<(JObject cat, string cats, string items)> Categorias(string clase, string modelo, IEnumerable<JObject> items)
        {
            var cats = T("categorias", modelo).Where(c => S(c, "clase") == clase).ToList();
            return cats.Select(c => (c, cats.Count(h => S(h, "padre") == S(c, "id")).ToString(), items.Count(i => S(i, "cat") == S(c, "id")).ToString()));
        }

        object IndicadorCatalogo(string m, JObject i)
        {
            double c = IndicadorCump(i);
            var p = PeriodoActual(i);
            return new
            {
                IDIND = S(i, "id"), NOMBREIND = S(i, "nombre"), VALORREAL = p == null ? "" : S(p, "real"), VALORMETA = p == null ? "" : S(p, "meta"), CUMPINDICADOR = c,
                COLOR = ColorInt(Color(m, c)), ColorHexa = Color(m, c), UNIDADMEDIDA = S(i, "unidad"), PERIODO = p == null ? "" : S(p, "nombre"), NIVELPERIODO = S(i, "nivelPeriodo"),
                ESTADO = S(i, "estado"), IDOBJETO = int.Parse(i["objetivos"].FirstOrDefault()?.ToString() ?? "0"), IDCATPADRE = S(i, "cat"), TIPO = "1", CountCatHijos = "0",
                CountIndHijos = "0", PESO = S(i, "peso"), TIMESTAMP = S(i, "timestamp"), Descripcion = S(i, "descripcion"), TipoEntrada_VR = S(i, "vr"), TipoEntrada_VM = S(i, "vm")
            };
        }

        string Obtiene_Indicadores_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), r = f.Id("v_l_IdReferencia"), tipo = f.Id("v_l_Tipo");
            var inds = T("indicadores", m).ToList();
            var rows = new List<object>();
            if (r == "0")
            {
                foreach (var (c, cats, items) in Categorias("ind", m, inds))
                {
                    rows.Add(new
                    {
                        IDIND = S(c, "id"), NOMBREIND = S(c, "nombre"), VALORREAL = "", VALORMETA = "", CUMPINDICADOR = 0, COLOR = 0, ColorHexa = "#FFFFFF", UNIDADMEDIDA = "",
                        PERIODO = "", NIVELPERIODO = "", ESTADO = "", IDOBJETO = 0, IDCATPADRE = S(c, "padre"), TIPO = "0", CountCatHijos = cats, CountIndHijos = items,
                        PESO = "", TIMESTAMP = "", Descripcion = "", TipoEntrada_VR = "", TipoEntrada_VM = ""
                    });
                }
                rows.AddRange(inds.Select(i => IndicadorCatalogo(m, i)));
                return J(new { Indicadores = rows, ResponsablesIndicador = new object[0], TelefonosIndicador = new object[0] });
            }
            // With a reference: that indicator (type 0), or the indicators of an objective (type 2).
            var sel = tipo == "2" ? inds.Where(i => i["objetivos"].Any(o => o.ToString() == r)) : inds.Where(i => S(i, "id") == r);
            rows.AddRange(sel.Select(i => IndicadorCatalogo(m, i)));
            return J(new { Indicadores = rows, ResponsablesIndicador = Resps(m, "3", r), TelefonosIndicador = Tels(m, "3", r) });
        }

        string Obtiene_PeriodosIndicador_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), id = f.Id("v_l_IdIndicador");
            var ind = Indicador(m, id);
            var rows = (ind?["periodos"] ?? new JArray()).Select(p =>
            {
                double c = PeriodoPct(p);
                return new
                {
                    IdModelo = int.Parse(m), IdPeriodo = (int)p["id"], Periodo = S(p, "nombre"), IdIndicador = int.Parse(id), ValorReal = D(p, "real"), ValorMeta = D(p, "meta"),
                    Porcentaje = c, Color = ColorInt(Color(m, c)), ColorHexa = Color(m, c), PVA_PESO = D(p, "peso"),
                    ContCamposAdic = T("valores", m).Count(v => S(v, "tipo") == "5" && S(v, "ref") == id && S(v, "reg") == S(p, "id"))
                };
            });
            return J(new { Periodos = rows });
        }

        // The real and target values of one period, as the period grid saves them.
        string EditarPeriodos_App(Form f)
        {
            var p = Indicador(f.Id("v_l_IdModelo"), f.Id("v_l_IdIndicador"))?["periodos"].FirstOrDefault(x => S(x, "id") == f.Id("v_l_IdPeriodo"));
            if (p == null)
            {
                return X("Períodos - Editar: El período no existe.");
            }
            foreach (var (k, c) in new[] { ("real", "v_d_ValorReal"), ("meta", "v_d_ValorMeta") })
            {
                if (double.TryParse(f[c].Replace(',', '.'), NumberStyles.Float, Inv, out var d))
                {
                    p[k] = d;
                }
            }
            return X("");
        }

        string Obtiene_Rangos_App(Form f)
        {
            string m = f.Id("v_l_IdModelo");
            var rows = T("rangos", m).Select(r => new
            {
                IDMODELO = int.Parse(m), TIPOCALIFICACION = 1, NOMBRE = S(r, "NOMBRE"), DESCRIPCION = S(r, "NOMBRE"), TIPO = f.Int("v_l_IdTipo"), IDCALIFICACION = (int)r["id"],
                FRONTERA = D(r, "FRONTERA"), URSFRONTERA = D(r, "FRONTERA"), RELACION = S(r, "RELACION"), COLOR = ColorInt(S(r, "COLORHEXA")), RNG_ALERTAR = 0, RNG_INDICE = (int)r["id"],
                RNG_IDRANGO = (int)r["id"], ORIGEN = 0, IDREFERENCIA2 = 0, INDICE = S(r, "id"), COLORHEXA = S(r, "COLORHEXA")
            });
            return J(new { Rangos = rows });
        }

        // --- additional fields -------------------------------------------------------------
        JObject Valor(Form f, string etiqueta) => T("valores", f.Id("v_l_IdModelo")).FirstOrDefault(v => S(v, "tipo") == f.Id("v_l_IdTipo")
            && S(v, "ref") == f.Id("v_l_IdReferencia") && S(v, "reg") == f.Id("v_l_IdRegistro") && S(v, "etiqueta") == etiqueta);

        string Obtiene_EtiquetasValores_App(Form f)
        {
            var rows = T("etiquetas", f.Id("v_l_IdModelo")).Where(e => e["tipos"].Any(t => t.ToString() == f.Id("v_l_IdTipo"))).Select(e =>
            {
                var v = Valor(f, S(e, "id"));
                return new { IDEtiqueta = (int)e["id"], Etiqueta = S(e, "etiqueta"), Valor = v == null ? null : S(v, "valor"), ETQ_TP_DATO = S(e, "dato"), EsNull = v == null ? "1" : "0", Items = S(e, "items") };
            });
            return J(new { EtiquetasValores = rows });
        }

        string EditarCampos_App(Form f)
        {
            var v = Valor(f, f.Id("v_l_IdEtiqueta"));
            if (v == null)
            {
                v = new JObject { ["modelo"] = f.Id("v_l_IdModelo"), ["tipo"] = f.Id("v_l_IdTipo"), ["ref"] = f.Id("v_l_IdReferencia"), ["reg"] = f.Id("v_l_IdRegistro"), ["etiqueta"] = f.Int("v_l_IdEtiqueta") };
                ((JArray)Store["valores"]).Add(v);
            }
            v["valor"] = f["v_s_Valor"];
            return X("");
        }

        // --- security and approval ---------------------------------------------------------
        string Obtiene_Seguridad_Entidad_App(Form f) => X(Permite(f.Id("v_l_IdGrupo"), f.Id("v_l_IdTipo"), f.Id("v_l_Operacion"), f.Id("v_l_IdReferencia")));

        string Obtiene_Seguridad_Periodos_Indicador(Form f)
        {
            var m = T("modelos").FirstOrDefault(x => S(x, "id") == f.Id("v_l_IdModelo"));
            return X(m?["seguridadPeriodos"]?[f.Id("v_l_IdGrupo")]?.ToString() ?? "ET=1;EA=1;EVR=1;EVM=1;EVP=1;ERNG=1;EOBS=1;ECOM=1;EPS=1;");
        }

        string ValidarPropuesto(Form f) => X(T("propuestos", f.Id("v_l_IdModelo")).Any(p => S(p, "entidad") == f["v_Entidad"] && S(p, "ref") == f.Id("v_l_IdReferencia")));
    }
}
