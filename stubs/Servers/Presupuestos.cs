// Stand-in for the company's back end: budgets with their accounts, and related objects.
using Newtonsoft.Json.Linq;

namespace Servers
{
    public sealed partial class ServerStandIn
    {
        object PresupuestoFila(string m, JObject p)
        {
            string id = S(p, "id"), sym = S(p, "simbolo");
            double c = PresupuestoCump(p);
            var cu = p["cuentas"];
            double Sum(string k) => cu.Sum(x => D(x, k));
            double tot = cu.Sum(Total);
            return new
            {
                IdPresupuesto = id, Presupuesto = S(p, "nombre"), IDMoneda = S(p, "idMoneda"), Moneda = S(p, "moneda"), Cumplimiento = c, COLOR = (double)ColorInt(Color(m, c)),
                ColorHexa = Color(m, c), MPresOri = Money(sym, Sum("inicial")), MPres = Money(sym, tot), MPresReal = Money(sym, Sum("real")), MPresAumentos = Money(sym, Sum("aumento")),
                MPresDisminuciones = Money(sym, Sum("disminucion")), MPresComprometido = Money(sym, Sum("comprometido")),
                MPresDisponible = Money(sym, tot - Sum("real") - Sum("comprometido")), MPresProyGasto = Money(sym, Sum("real") + Sum("comprometido")),
                IDOBJETO = p["vinculos"].FirstOrDefault(v => S(v, "tipo") == "2")?["ref"]?.ToString() ?? "0", TIPO = "1", IDCATPADRE = S(p, "cat"), CountCatHijos = "0",
                CountPreHijos = "0", Responsables = T("asignaciones").Count(a => S(a, "tipo") == "16" && S(a, "ref") == id),
                CamposAdicionales = T("valores", m).Count(v => S(v, "tipo") == "16" && S(v, "ref") == id), PESO = S(p, "peso"), TimeStamp = S(p, "timestamp")
            };
        }

        string Obtiene_Presupuestos_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), r = f.Id("v_l_IdReferencia"), tipo = f.Id("v_l_Tipo"), r2 = f.Id("v_l_IdReferencia2");
            var pres = T("presupuestos", m).ToList();
            var rows = new List<object>();
            if (r == "0")
            {
                foreach (var (c, cats, items) in Categorias("pres", m, pres))
                {
                    rows.Add(new
                    {
                        IdPresupuesto = S(c, "id"), Presupuesto = S(c, "nombre"), IDMoneda = "", Moneda = "", Cumplimiento = 0, COLOR = 0, ColorHexa = "#FFFFFF", MPresOri = "", MPres = "",
                        MPresReal = "", MPresAumentos = "", MPresDisminuciones = "", MPresComprometido = "", MPresDisponible = "", MPresProyGasto = "", IDOBJETO = "0", TIPO = "0",
                        IDCATPADRE = S(c, "padre"), CountCatHijos = cats, CountPreHijos = items, Responsables = 0, CamposAdicionales = 0, PESO = "", TimeStamp = ""
                    });
                }
                rows.AddRange(pres.Select(p => PresupuestoFila(m, p)));
                return J(new { Presupuestos = rows, ResponsablesPresupuestos = new object[0], TelefonosPresupuestos = new object[0] });
            }
            if (tipo != "0")
            {
                rows.AddRange(pres.Where(p => p["vinculos"].Any(v => S(v, "tipo") == tipo && S(v, "ref") == r && (tipo != "20" || S(v, "ref2") == r2))).Select(p => PresupuestoFila(m, p)));
                return J(new { Presupuestos = rows });
            }
            var b = pres.FirstOrDefault(p => S(p, "id") == r);
            if (b != null)
            {
                rows.Add(PresupuestoFila(m, b));
            }
            var rs = Resps(m, "16", r);
            var tels = Tels(m, "16", r);
            tels.ForEach(t => t["TimeStamp"] = b == null ? "" : S(b, "timestamp"));
            return J(new { Presupuestos = rows, ResponsablesPresupuestos = rs.Count == 0 ? null : rs, TelefonosPresupuestos = tels });
        }

        string Obtiene_DetallePresupuesto_App(Form f)
        {
            var p = T("presupuestos", f.Id("v_l_IdModelo")).FirstOrDefault(x => S(x, "id") == f.Id("v_l_IdPresupuesto"));
            var sym = p == null ? "" : S(p, "simbolo");
            var rows = (p?["cuentas"] ?? new JArray()).Select(c => new
            {
                IDDETALLE = (int)c["id"], ANO = S(c, "ano"), PERIODO = S(c, "periodo"), IDCUENTA = S(c, "idCuenta"), CUENTA = S(c, "cuenta"), IDUNIDADMEDIDA = 0, UNIDADMEDIDA = "",
                TIPOCAMBIO = "1,00", PRESINICIAL = Money(sym, D(c, "inicial")), MNTDISMINUCION = Money(sym, D(c, "disminucion")), PRESTOTAL = Money(sym, Total(c)),
                MNTCOMPROMISO = Money(sym, D(c, "comprometido")), MNTREAL = Money(sym, D(c, "real")), MNTDISPONIBLE = Money(sym, Total(c) - D(c, "real") - D(c, "comprometido")),
                MNTPROYECCIONGASTO = Money(sym, D(c, "real") + D(c, "comprometido")), UNDINICIAL = "0", UNDAUMENTO = "0", UNDDISMINUCION = "0", UNDTOTAL = "0", UNDCOMPROMISO = "0",
                UNDREAL = "0", UNDDISPONIBLE = "0", UNDPROYECTADAS = "0", IDMONENA = S(p, "idMoneda"), MONEDA = S(p, "moneda"), IDFUENTE = "1", FUENTE = "Presupuesto ordinario", OBSERVACIONES = ""
            });
            return J(new { DetallePresupuesto = rows });
        }

        // Name of any object of a model by type code (2, 3, 4, 16, 9 = risk).
        string Nombre(string m, string tipo, string id)
        {
            var (table, key, name) = tipo switch
            {
                "2" => ("objetivos", "ID", "OBJETIVO"),
                "3" => ("indicadores", "id", "nombre"),
                "4" => ("planes", "id", "nombre"),
                "16" => ("presupuestos", "id", "nombre"),
                "c" => ("competencias", "id", "nombre"),
                _ => ("riesgos", "id", "nombre")
            };
            var o = T(table, m).FirstOrDefault(x => S(x, key) == id);
            return o == null ? "" : S(o, name);
        }

        string Obtiene_Objetos_Relacionados_App(Form f)
        {
            string m = f.Id("v_l_IdModelo"), r = f.Id("v_l_IdReferencia"), tipo = f.Id("v_l_Tipo");
            var lists = new Dictionary<string, List<object>> { ["2"] = new(), ["3"] = new(), ["4"] = new(), ["16"] = new(), ["9"] = new() };
            var mx = Store["matriz"];
            foreach (var rel in T("relaciones"))
            {
                string om, ot, or;
                if (S(rel, "m1") == m && S(rel, "t1") == tipo && S(rel, "r1") == r)
                {
                    (om, ot, or) = (S(rel, "m2"), S(rel, "t2"), S(rel, "r2"));
                }
                else if (S(rel, "m2") == m && S(rel, "t2") == tipo && S(rel, "r2") == r)
                {
                    (om, ot, or) = (S(rel, "m1"), S(rel, "t1"), S(rel, "r1"));
                }
                else
                {
                    continue;
                }
                var row = new Dictionary<string, object>
                {
                    ["DIRECCIONRELACION"] = 0, ["NOMBRE_MODELO"] = S(T("modelos").First(x => S(x, "id") == om), "nombre"), ["NOMBRE_OBJETO"] = Nombre(om, ot, or),
                    ["DESCRIPCION"] = "", ["IDUSUARIO"] = "", ["IDMODELO"] = int.Parse(m), ["IDREFERENCIA"] = int.Parse(r), ["IDMODELO_VINCULADO"] = int.Parse(om),
                    ["IDREFERENCIA_VINCULADO"] = int.Parse(or), ["IDTIPO_VINCULADO"] = int.Parse(ot)
                };
                if (ot == "9")
                {
                    var v = T("riesgos", om).First(x => S(x, "id") == or)["vistas"]["Inherente"];
                    double p = D(mx["probabilidades"].First(x => S(x, "id") == v[0].ToString()), "max"), s = D(mx["severidades"].First(x => S(x, "id") == v[1].ToString()), "max");
                    row["PROBABILIDAD_ABSOLUTO"] = p;
                    row["SEVERIDAD_ABSOLUTO"] = s;
                    row["RIESGO_ABSOLUTO"] = R2(p * s);
                }
                else
                {
                    double c = CumplimientoDe(om, ot, or);
                    row["COLOR"] = ColorInt(Color(om, c));
                    row["COLORHEXA"] = Color(om, c);
                    row["PORCENTAJE"] = c;
                    if (ot == "2")
                    {
                        row["IDUSUARIO_OBJETO"] = T("objetivos", om).First(x => S(x, "ID") == or)["CODIGOUSUARIO"];
                    }
                }
                lists[ot].Add(row);
            }
            return J(new { Objetos = lists["2"], Indicadores = lists["3"], Planes = lists["4"], Presupuestos = lists["16"], Riesgos = lists["9"], Procesos = new object[0], Eventos = new object[0] });
        }
    }
}
