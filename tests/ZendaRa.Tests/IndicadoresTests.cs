/*
 * Checks the Indicadores section of model 1: the category tree and its search, an indicator's
 * detail with its periods, its chart and bulk period editing, a period's own tabs, and the Campos
 * tab with each field type and its edit dialog. Most tests sign in as admin, and "responsable" is
 * used to check refused edits. Checks read the screen text, the avisos notices and the server
 * Store, where Valor gives a stored field value and Periodo a period of the first indicator. Some
 * tests change the Store before or during navigation (an empty period list, a new timestamp, a
 * propuestos entry) to reach the error paths.
 */
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ZendaRa.Tests
{
    public class IndicadoresTests : Arranque
    {
        /// <summary>
        /// Replaced by each Indicadores call, so it holds the notices of the latest session.
        /// </summary>
        List<string> avisos;
        /// <summary>
        /// The exact refusal text, matched against whole items of avisos.
        /// </summary>
        const string SinPermiso = "No cuenta con permisos de edición, o el elemento se encuentran dentro del flujo de aprobación";

        // Behind the sign-in, model 1's "Indicadores" tile; keeps the text of every notice shown.
        Phone Indicadores(string usuario = "admin")
        {
            var t = IniciaConSesion(usuario);
            avisos = Avisos(t);
            t.Tap("Plan Estratégico 2026");
            t.Tap("Indicadores");
            return t;
        }

        // Swipes the field that starts with campo and taps its edit icon.
        static void Edita(Phone t, string campo)
        {
            // The edit icon revealed by the swipe is expected to carry the screen number right
            // after the field's.
            var n = Numero(t, campo);
            t.Swipe(n, "left");
            t.Tap(n + 1);
        }

        /// <summary>
        /// The stored value of field etiqueta for the indicator with ref indicador, among rows with
        /// tipo "3" and reg "0"; it returns null when no row matches, as after a rejected number.
        /// </summary>
        JToken Valor(string indicador, int etiqueta) =>
            Servidor.Store["valores"].FirstOrDefault(v => (string)v["tipo"] == "3" && (string)v["ref"] == indicador && (string)v["reg"] == "0" && (int)v["etiqueta"] == etiqueta)?["valor"];

        /// <summary>
        /// The first indicator in the Store is "Ingresos por ventas", the one edited in the period
        /// tests.
        /// </summary>
        JToken Periodo(int id) => Servidor.Store["indicadores"][0]["periodos"].First(p => (int)p["id"] == id);

        [Fact]
        public void ElArbolMuestraLasCategoriasConSusIndicadoresYAbreUno()
        {
            var t = Indicadores();
            var p = t.Screen();
            foreach (var x in new[] { "Financieros", "Ingresos por ventas | 90.0%", "Margen operativo | 50.0%", "Clientes", "Índice de satisfacción | 103.53%" })
                Assert.Contains(x, p);
            // Entry 3 is the search box, and the tree keeps only the names matching "satisf".
            t.Type(3, "satisf");
            p = t.Screen();
            Assert.Contains("Índice de satisfacción", p);
            Assert.DoesNotContain("Margen operativo", p);
            t.Tap("Índice de satisfacción");
            Assert.IsType<IndicadorDetalle>(t.CurrentPage);
            // The detail page opens on its Indicador tab, with the other tabs numbered on screen.
            Assert.Contains("*Indicador | [4] Responsables | [5] Campos | [6] Planes | [7] Más", t.Screen());
        }

        [Fact]
        public void SinConexionElArbolOfreceReintentar()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            t.Set("offline", "1");
            // Going back while offline reloads the tree, so the load fails; Reintentar after
            // reconnecting loads it again.
            t.Back();
            Assert.Contains("No fue posible obtener los indicadores", t.Screen());
            t.Set("offline", "0");
            t.Tap("Reintentar");
            Assert.Contains("Ingresos por ventas | 90.0%", t.Screen());
        }

        [Fact]
        public void ElIndicadorMuestraSusDatosSusPeriodosYSuDescripcion()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            var p = t.Screen();
            // The current period (Jun 2026) shows real 117 against meta 130; earlier periods show
            // their own results, such as 83.33 for Ene 2026.
            foreach (var x in new[] { "90.0%", "Jun 2026", "Mensual", "117", "130", "Millones ₡", "Ene 2026", "83.33", "Abr 2026", "76.0" })
                Assert.Contains(x, p);
            t.Tap("Ver Definición del indicador");
            Assert.Contains("Suma de los ingresos facturados en el mes.", t.Screen());
        }

        [Fact]
        public void SinPeriodosNiDescripcionLoDiceYUnCambioAjenoSeAvisa()
        {
            // The second indicator, "Margen operativo", loses its periods before sign-in; no "Ver
            // " link is shown either.
            Servidor.Store["indicadores"][1]["periodos"] = new JArray();
            var t = Indicadores();
            t.Tap("Margen operativo");
            var p = t.Screen();
            Assert.Contains("No hay períodos asociados", p);
            Assert.DoesNotContain("Ver ", p);
            // The Store timestamp is changed while the page is open; switching tabs makes the app
            // reload the indicator and give the notice.
            Servidor.Store["indicadores"][1]["timestamp"] = "0x0000000000020099";
            t.Tab("Campos");
            t.Tab("Indicador");
            Assert.Contains("Los datos fueron modificados por otro usuario, por lo que fueron actualizados.", avisos);
        }

        [Fact]
        public void GraficarMuestraLosValoresRealesYMetaDeCadaPeriodo()
        {
            var t = Indicadores();
            t.Tap("Margen operativo");
            t.Tap("Graficar");
            var p = t.Screen();
            // The chart text lists the real values and then the meta values, one line per quarter.
            Assert.Contains("Margen operativo\nValor Real\nI Trim 2026: 14.0\nII Trim 2026: 9.0\nValor Meta\nI Trim 2026: 18.0\nII Trim 2026: 18.0", p);
        }

        [Fact]
        public void EditarLosPeriodosGuardaLosValoresYRecarga()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            t.Tap("Editar");
            // Tapping a shown value and typing over it edits it: 117 becomes 125 in Jun (id 6) and
            // the meta 120 becomes 100 in Ene (id 1), while period 2 keeps 118.
            t.Tap("117.0");
            t.Type("117.0", "125");
            t.Tap("120.0");
            t.Type("120.0", "100");
            t.Tap("Aceptar");
            Assert.Equal(125.0, (double)Periodo(6)["real"]);
            Assert.Equal(100.0, (double)Periodo(1)["meta"]);
            Assert.Equal(118.0, (double)Periodo(2)["real"]);
            var p = t.Screen();
            // Jun's result is recomputed as 125 / 130 = 0.9615, shown as 96.15%.
            Assert.Contains("96.15%", p);
            Assert.Contains("Jun 2026\n[49] 125.0\n[50] 130.0\n[51] 96.15", p);
            // Ene was 100 / 120 = 83.33; with meta 100 it becomes 100 / 100 = 100.0.
            Assert.Contains("Ene 2026\n[19] 100.0\n[20] 100.0\n[21] 100.0", p);
            Assert.Contains("Editar", p);
        }

        [Fact]
        public void CancelarLaEdicionLaDescartaYUnElementoEnAprobacionNoSeEdita()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            t.Tap("Editar");
            t.Tap("117.0");
            t.Type("117.0", "125");
            t.Tap("Cancelar");
            // The first Cancelar asks for confirmation, and the second confirms discarding the
            // edit, so 117 stays.
            Assert.Contains("¿Desea cancelar la edición de los datos de los períodos?", t.Screen());
            t.Tap("Cancelar");
            Assert.Equal(117.0, (double)Periodo(6)["real"]);
            Assert.Contains("Jun 2026\n[49] 117.0", t.Screen());

            ((JArray)Servidor.Store["propuestos"]).Add(new JObject { ["modelo"] = "1", ["entidad"] = "252", ["ref"] = "2" });
            t.Back();
            t.Tap("Margen operativo");
            t.Tap("Editar");
            Assert.Contains("El elemento se encuentran dentro de un flujo de aprobación, por lo que no se puede editar.", avisos);
            Assert.DoesNotContain("Aceptar", t.Screen());
        }

        [Fact]
        public void UnPeriodoAbreSusCamposImagenesYDocumentos()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            t.Tap("Jun 2026");
            var p = t.Screen();
            Assert.Contains("== Jun 2026 ==", p);
            Assert.Contains("*Campos | [4] Imágenes | [5] Documentos", p);
            Assert.Contains("Observaciones | Cierre semestral con ventas por debajo de la meta.", p);
            t.Tab("Imágenes");
            Assert.Contains("Reporte de junio", t.Screen());
            t.Tab("Documentos");
            Assert.Contains("Soporte de junio", t.Screen());
        }

        [Fact]
        public void LosPermisosDelPeriodoSoloDejanEditarElActualAlResponsable()
        {
            var t = Indicadores("responsable");
            t.Tap("Ingresos por ventas");
            // For "responsable" the past period Ene 2026 refuses field edits and image uploads;
            // item 7 on the Imágenes tab is the add control.
            t.Tap("Ene 2026");
            Edita(t, "Fecha de revisión");
            Assert.Contains(SinPermiso, avisos);
            t.Tab("Imágenes");
            t.Tap(7);
            Assert.Contains("No cuenta con permisos para agregar nuevas imágenes.", avisos);
            t.Back();
            t.Tap("Jun 2026");
            Edita(t, "Fecha de revisión");
            // In the current period, Jun 2026, the same field opens its date editor.
            Assert.Contains("Fecha de revisión\n[7] date:", t.Screen());
        }

        [Fact]
        public void ElAdministradorEditaLosCamposQueLaSeguridadLeNiegaAlResponsable()
        {
            var t = Indicadores("responsable");
            t.Tap("Margen operativo");
            t.Tab("Campos");
            Edita(t, "Observaciones");
            Assert.Contains(SinPermiso, avisos);
            // After the refusal the page stays on Campos; the session is disposed before signing
            // in again as admin.
            Assert.Equal("Campos", t.CurrentPage.Title);
            t.Dispose();

            t = Indicadores();
            t.Tap("Margen operativo");
            t.Tab("Campos");
            Edita(t, "Observaciones");
            Assert.Contains("Observaciones\n[1] editor:", t.Screen());
        }

        [Fact]
        public void LosCamposMuestranCadaTipo()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            t.Tab("Campos");
            var p = t.Screen();
            // Each field type has its own display: plain text, a number with a comma decimal, a
            // day/month/year date, a list choice, a rich text prompt and a link shown without its
            // scheme.
            foreach (var x in new[] { "Observaciones | Meta revisada", "Monto estimado | 1500,5", "Fecha de revisión | 15/07/2026", "Prioridad", "Informe detallado | Presione para consultar el detalle", "Sitio de referencia | www.empresa.example/indicadores", "Última actualización" })
                Assert.Contains(x, p);
            t.Tap("Observaciones");
            Assert.Contains("Meta revisada en el comité de junio.", t.Screen());
            t.Tap("Cerrar");
            t.Tap("Informe detallado");
            Assert.Contains("Ventas de junio: 117 millones frente a una meta de 130.", t.Screen());
            // The rich text page's URL carries the signed-in user and group ids.
            Assert.Contains("&APLIC=1&IdUsuario=1&IdGrupo=1", t.Screen());
            t.Back();
            t.Tap("Sitio de referencia");
            Assert.Contains("browser http://www.empresa.example/indicadores", DeviceState.Printed);
        }

        [Fact]
        public void LosCamposSeEditanConSusVentanasYSeGuardan()
        {
            var t = Indicadores();
            t.Tap("Ingresos por ventas");
            t.Tab("Campos");
            Edita(t, "Observaciones");
            t.Type(1, "Meta ajustada.");
            t.Tap("Aceptar");
            Edita(t, "Monto estimado");
            t.Type(1, "12.75");
            t.Tap("Aceptar");
            Edita(t, "Prioridad");
            t.Pick(1, "Baja");
            t.Tap("Aceptar");
            Edita(t, "Fecha de revisión");
            // Picker 9 takes an ISO date, which is stored and shown as 20/08/2026.
            t.Pick(9, "2026-08-20");
            t.Tap("Aceptar");
            // Values are read by etiqueta in the order the fields were edited; the number typed as
            // "12.75" is stored as "12,75".
            Assert.Equal(new[] { "Meta ajustada.", "12,75", "Baja", "20/08/2026" }, new[] { 1, 2, 4, 3 }.Select(e => (string)Valor("1", e)));
            var p = t.Screen();
            Assert.Contains("Monto estimado | 12,75", p);
            Assert.Contains("Fecha de revisión | 20/08/2026", p);
        }

        [Fact]
        public void UnNumeroInvalidoNoSeGuardaYElTextoEnriquecidoNoSeEdita()
        {
            var t = Indicadores();
            t.Tap("Margen operativo");
            t.Tab("Campos");
            Edita(t, "Monto estimado");
            t.Type(1, "12a");
            t.Tap("Aceptar");
            // An invalid number keeps the dialog open with the text as typed, and no value is
            // stored for that field.
            Assert.Contains("[1] entry: 12a", t.Screen());
            Assert.Null(Valor("2", 2));
            t.Back();
            // Back closes the dialog; rich text fields cannot be edited, and tapping one with no
            // content gives only a notice.
            Edita(t, "Informe detallado");
            Assert.Contains("No es posible editar texto enriquecido desde el app", avisos);
            t.Tap("Informe detallado");
            Assert.Contains("El campo no contiene datos para mostrar.", avisos);
        }
    }
}
