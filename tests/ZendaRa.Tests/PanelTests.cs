/*
 * Exercises the responsable's panel of a plan and the pages it leads to: gauges and tab badges,
 * the Indicadores, Competencias and Actividades tabs, and the Tareas and Agenda pages under "Más".
 * Panel signs in and opens the panel; Pestanna waits for the panel's "Cumplimiento general",
 * switches tab, then waits for a text of that tab, with Espera polling the screen because these
 * pages may fill in after the device goes idle. Tests change Servidor.Store either before sign-in
 * or mid-test, just before the step that makes the app read that data again, and check the edits
 * made in the app against the store's rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Plugin.Badge.Abstractions;
using Xamarin.Forms;
using Xunit;
using ZendaRa.Controllers;
using ZendaRa.Tabs;

namespace ZendaRa.Tests
{
    public class PanelTests : Arranque
    {
        // Some pages load on worker threads the device does not wait for: waits until the text shows.
        static string Espera(Phone t, string texto)
        {
            string pantalla = null;
            // Polls up to 100 times, 150 ms apart, so a text gets about 15 seconds to show;
            // pantalla keeps the last screen read, so a failing Assert.Contains reports what was
            // on screen then.
            for (int i = 0; i < 100 && !(pantalla = t.Screen()).Contains(texto); i++)
                Thread.Sleep(150);
            Assert.Contains(texto, pantalla);
            return pantalla;
        }

        // The responsable's panel of "Plan Estratégico 2026".
        Phone Panel()
        {
            var t = IniciaConSesion("responsable");
            t.Tap("Plan Estratégico");
            t.Tap("Panel de Responsable");
            return t;
        }

        /// <summary>
        /// Waiting for "Cumplimiento general" first lets the panel finish loading before the tab
        /// changes; the second wait covers the tab's own load.
        /// </summary>
        Phone Pestanna(string nombre, string espera)
        {
            var t = Panel();
            Espera(t, "Cumplimiento general");
            t.Tab(nombre);
            Espera(t, espera);
            return t;
        }

        [Fact]
        public void ElPanelMuestraFotoCumplimientosEInsigniasYSusMedidoresCambianDePestanna()
        {
            var t = Panel();
            var pantalla = Espera(t, "Cumplimiento general");
            // Line ends are compared without carriage returns, since several of these texts span
            // two lines.
            foreach (var texto in new[] { "Ana Rodríguez Solís", "Jefa Comercial", "(image image)", "62.40%", "Indicadores\n94.00%", "Actividades\n26.00%", "Tareas\n34.00%" })
                Assert.Contains(texto, pantalla.Replace("\r", ""));
            // Each tab page's badge text is read on the phone through TabBadge, keyed by the tab's
            // title.
            var insignias = t.Get(() => ((TabbedPage)t.CurrentPage.Parent).Children.ToDictionary(p => p.Title, p => TabBadge.GetBadgeText(p)));
            Assert.Equal("1", insignias["Indicadores"]);
            Assert.Equal("1", insignias["Actividades"]);
            Assert.Equal("2", insignias["Más"]);
            // Each gauge's "n / 100" text opens its own list page; the Panel tab is chosen again
            // before the next gauge is tapped.
            t.Tap("94 / 100");
            Assert.IsType<ResponsablesFichaMisIndicadores>(t.CurrentPage);
            t.Tab("Panel");
            t.Tap("26 / 100");
            Assert.IsType<ResponsablesFichaMisActividades>(t.CurrentPage);
            t.Tab("Panel");
            t.Tap("34 / 100");
            Assert.IsType<ResponsablesFichaMisTareas>(t.CurrentPage);
        }

        [Fact]
        public void ElPanelSinDatosDeCumplimientoLoAvisa()
        {
            // Removes every asignaciones row of resp "10" before sign-in; ToList collects the
            // matches first, so the removals do not change the array while it is being enumerated.
            Servidor.Store["asignaciones"].Where(a => (string)a["resp"] == "10").ToList().ForEach(a => a.Remove());
            var t = IniciaConSesion("responsable");
            var avisos = Avisos(t);
            t.Tap("Gestión Operativa");
            t.Tap("Panel de Responsable");
            // The panel still loads its header, and only the notice reports the missing data.
            Espera(t, "Cumplimiento general");
            Assert.Contains("No hay datos de cumplimiento relacionados al responsable seleccionado.", avisos);
        }

        [Fact]
        public void MisIndicadoresSeFiltranPorRolYBusquedaYAbrenElIndicador()
        {
            var t = Pestanna("Indicadores", "Ingresos por ventas");
            Assert.Contains("Índice de satisfacción", t.Screen());
            t.Pick(8, "Colaborador");
            var pantalla = t.Screen();
            Assert.Contains("Índice de satisfacción", pantalla);
            Assert.DoesNotContain("Ingresos por ventas", pantalla);
            t.Pick(8, "Todos");
            t.Type(9, "ingre");
            Assert.DoesNotContain("Índice de satisfacción", t.Screen());
            t.Tap("Ingresos por ventas");
            Assert.IsType<IndicadorDetalle>(t.CurrentPage);
            // The detail's values arrive after the page opens, hence the wait for the target
            // value.
            Espera(t, "Valor meta:\n130");
        }

        [Fact]
        public void MisCompetenciasMuestranEscalaGraficoYDescripcion()
        {
            var t = Pestanna("Competencias", "Trabajo en equipo |");
            var pantalla = t.Screen();
            foreach (var texto in new[] { "Liderazgo | 100% | 4 | 3.5 / 5", "Orientación al cliente | 80% | 4 | 4 / 5", "RadarSeries", "Trabajo en equipo: 4.5" })
                Assert.Contains(texto, pantalla);
            // Every competency in the page's static comp list, read through Get, has the same
            // first scale colour and the same number of scale steps.
            Assert.All(t.Get(() => ResponsablesFichaMisCompetencias.comp.ToList()), c => Assert.Equal(("#E53935", "5"), (c.COLORESCALA1, c.ESCALASMOSTRAR)));
            // The model's group header is no competency: tapping or holding it does nothing.
            t.Tap(11);
            t.Hold(11);
            Assert.Empty(t.Crashes);
            // Item 12, the first line after the header, is held next and shows Liderazgo's
            // description.
            t.Hold(12);
            Assert.Contains("Guía al equipo hacia los objetivos y lo motiva.", t.Screen());
        }

        [Fact]
        public void UnaCompetenciaSinHistorialLoAvisa()
        {
            // Only the scores of evaluado "1" for competency 2 are removed, before sign-in, so
            // that competency alone has no history.
            Servidor.Store["puntuaciones"].Where(p => (string)p["evaluado"] == "1" && (int)p["comp"] == 2).ToList().ForEach(p => p.Remove());
            var t = Pestanna("Competencias", "Orientación al cliente |");
            // Hooked once the tab has loaded, so the only notice gathered is the one from the tap
            // below.
            var avisos = Avisos(t);
            t.Tap("Orientación al cliente |");
            Assert.Contains("La competencia seleccionada no tiene un historial disponible.", avisos);
            Assert.IsType<ResponsablesFichaMisCompetencias>(t.CurrentPage);
        }

        [Fact]
        public void LaBrechaComparaMisCompetenciasConLasDelPuesto()
        {
            var t = Pestanna("Competencias", "Trabajo en equipo |");
            // Item 9 opens the gap page.
            t.Tap(9);
            var pantalla = Espera(t, "Brecha");
            Assert.IsType<ResponsablesFichaMisCompetenciasBrecha>(t.CurrentPage);
            // For Orientación al cliente the three numbers are the required 5, the own 4 and the
            // gap 1, that is 5 − 4; the required values are listed again under "Requerido".
            Assert.Contains("Orientación al cliente\n[17] 5\n[18] 4\n[19] 1", pantalla.Replace("\r", ""));
            Assert.Contains("Requerido\nLiderazgo: 4\nOrientación al cliente: 5", pantalla.Replace("\r", ""));
        }

        [Fact]
        public void ElHistoricoDeUnaCompetenciaMuestraPeriodosYComentarios()
        {
            var t = Pestanna("Competencias", "Trabajo en equipo |");
            t.Tap("Liderazgo |");
            // Each period line shows its name, a percentage, the score and the score out of 5;
            // tapping a period that has comments opens its comments page.
            var pantalla = Espera(t, "Primer semestre 2026 | 100% | 4 | 4 / 5");
            Assert.Contains("Segundo semestre 2025 | 75% | 3 | 3 / 5", pantalla);
            t.Tap("Segundo semestre 2025");
            Espera(t, "Debe delegar más.");
            Assert.IsType<ResponsablesFichaMisCompetenciasPeriodosComentarios>(t.CurrentPage);
        }

        [Fact]
        public void UnPeriodoSinComentariosLoAvisaYVuelve()
        {
            var t = Pestanna("Competencias", "Trabajo en equipo |");
            t.Tap("Orientación al cliente |");
            Espera(t, "Primer semestre 2026");
            // This period of Orientación al cliente has no comments, so the tap leaves the period
            // page open.
            t.Tap("Primer semestre 2026");
            Assert.IsType<ResponsablesFichaMisCompetenciasPeriodos>(t.CurrentPage);
            t.Back();
            Espera(t, "Liderazgo |");
            t.Tap("Liderazgo |");
            Espera(t, "Primer semestre 2026");
            // The comments are blanked only after Liderazgo's periods have loaded, so the notice
            // below shows that the tap reads the comments from the server at that moment.
            foreach (var p in Servidor.Store["puntuaciones"])
                p["comentario"] = "";
            var avisos = Avisos(t);
            t.Tap("Primer semestre 2026");
            Assert.Contains("El período seleccionado no tiene comentarios asociados.", avisos);
            Assert.IsType<ResponsablesFichaMisCompetenciasPeriodos>(t.CurrentPage);
        }

        [Fact]
        public void MisActividadesMarcanLasAtrasadasYAbrenLaActividad()
        {
            var t = Pestanna("Actividades", "Visita a clientes clave");
            Assert.Contains("Reunión de seguimiento comercial | 50.00%", t.Screen());
            // An activity counts as late when the page's static act list gives it the warning icon
            // and red text; exactly one does.
            var atrasadas = t.Get(() => ResponsablesFichaMisActividades.act.Where(a => a.IconoAdvertencia == "true" && a.ColorTextoAdvertencia == Color.Red).Select(a => a.Actividad).ToList());
            Assert.Equal(new[] { "Reunión de seguimiento comercial" }, atrasadas);
            t.Tap("Reunión de seguimiento comercial");
            var pantalla = Espera(t, "Fechas reales:");
            Assert.Contains("02/11/2026 - 06/11/2026", pantalla);
            // The opened activity's tab page has TipoObjeto "186", the same tipo as the seguridad
            // row that LasFechasDeUnaActividad... adds.
            Assert.Equal("186", t.Get(() => ((TabsDinamicos)t.CurrentPage.Parent).TipoObjeto));
            t.Tap("Ver descripción");
            Assert.Contains("Revisar el avance de ventas con el equipo.", t.Screen());
        }

        /// <summary>
        /// Opens the late activity's edit view, shared by the two edit tests.
        /// </summary>
        Phone EditaActividad()
        {
            var t = Pestanna("Actividades", "Visita a clientes clave");
            t.Tap("Reunión de seguimiento comercial");
            Espera(t, "Fechas reales:");
            t.Tap("Editar");
            return t;
        }

        [Fact]
        public void EditarUnaActividadGuardaSuAvanceYFechasReales()
        {
            var t = EditaActividad();
            // Item 7 opens the progress picker and item 9 the end-date picker; in both dialogs the
            // picker itself is item 7.
            t.Tap(7);
            t.Pick(7, "75");
            t.Tap("Aceptar");
            t.Tap(9);
            t.Pick(7, "2026-11-20");
            t.Tap("Aceptar");
            t.Tap("Aplicar cambios");
            Espera(t, "02/11/2026 - 20/11/2026");
            // The edited activity is the first actividades row; StartsWith ignores whatever the
            // stored end value holds after the date.
            var a = Servidor.Store["actividades"][0];
            Assert.Equal(75, (double)a["porcentaje"]);
            Assert.StartsWith("2026-11-20", (string)a["fin"]);
        }

        [Fact]
        public void LasFechasDeUnaActividadSeAcotanEntreSiYSinPermisoNoSeEdita()
        {
            var t = EditaActividad();
            // Item 8 opens the start-date picker; a start picked after the activity's end is held
            // to the end date, and the screen shows that date as the start.
            t.Tap(8);
            t.Pick(7, "2026-12-25");
            t.Tap("Aceptar");
            Assert.Contains("Fecha inicial:\n06/11/2026", t.Screen().Replace("\r", ""));
            ((JArray)Servidor.Store["seguridad"]).Add(JObject.FromObject(new { grupo = "2", tipo = "186", op = "1", valor = false }));
            // The seguridad row just added takes effect only when the activity page loads again:
            // cancel, then switch to Imágenes and back.
            t.Tap("Cancelar");
            t.Tab("Imágenes");
            t.Tab("Actividades");
            Espera(t, "Fechas reales:");
            Assert.Contains("Editar (disabled)", t.Screen());
        }

        [Fact]
        public void MisTareasSeFiltranBuscanYAbrenLaTareaConSuFlujoDeAprobacion()
        {
            var t = Pestanna("Más", "Agenda");
            t.Tap("Tareas");
            Espera(t, "Diseño del programa");
            // Picker 3 filters tasks by role and box 4 searches them by name.
            t.Pick(3, "Colaborador");
            var pantalla = t.Screen();
            Assert.Contains("Análisis de la competencia", pantalla);
            Assert.DoesNotContain("Apertura de la sucursal norte", pantalla);
            t.Pick(3, "Todos");
            t.Type(4, "programa");
            t.Tap("Diseño del programa");
            Espera(t, "Diseño del programa");
            // Propuesto on the opened tab page is true for the task in the approval flow and false
            // for the other task.
            Assert.True(t.Get(() => ((TabsDinamicos)t.CurrentPage.Parent).Propuesto));
            t.Back();
            // After Back the list is awaited again before a new search is typed.
            Espera(t, "Diseño del programa");
            t.Type(4, "apert");
            t.Tap("Apertura de la sucursal norte");
            Espera(t, "Fechas reales:");
            Assert.False(t.Get(() => ((TabsDinamicos)t.CurrentPage.Parent).Propuesto));
        }

        Phone Agenda()
        {
            var t = Pestanna("Más", "Agenda");
            t.Tap("Agenda");
            Espera(t, "Visita a clientes clave");
            return t;
        }

        [Fact]
        public void LaAgendaMuestraDiaSemanaYMesYAbreUnaTareaEditable()
        {
            // "Diseño del programa" (plan 2, in the approval flow) runs until today's date too.
            Servidor.Store["tareas"][4]["fin"] = "2030-12-18T17:00:00";
            var t = Agenda();
            Assert.Contains("Apertura de la sucursal norte [20.00%]", t.Screen());
            t.Tap("Diseño del programa");
            Espera(t, "Diseño del programa");
            Assert.True(t.Get(() => ((TabsDinamicos)t.CurrentPage.Parent).Propuesto));
            t.Back();
            Espera(t, "Visita a clientes clave");
            // Semana and Mes change the agenda's range; in the month view "<" and ">" step one
            // month back and forward.
            t.Tap("Semana");
            Assert.Contains("Visita a clientes clave [10.00%]", t.Screen());
            t.Tap("Mes");
            t.Tap("<");
            var pantalla = t.Screen();
            Assert.Contains("noviembre 2026", pantalla);
            Assert.Contains("Reunión de seguimiento comercial [50.00%]", pantalla);
            t.Tap(">");
            t.Tap("Apertura de la sucursal norte");
            Espera(t, "Fechas reales:");
            // The task opens as PlanesTareas with an enabled Editar button.
            Assert.IsType<PlanesTareas>(t.CurrentPage);
            Espera(t, "Editar");
            Assert.DoesNotContain("Editar (disabled)", t.Screen());
        }

        [Fact]
        public void DesdeLaAgendaUnaActividadSeAbreYSeEdita()
        {
            var t = Agenda();
            t.Tap("Visita a clientes clave");
            Espera(t, "Fechas reales:");
            Assert.IsType<ActividadesTabs>(t.CurrentPage.Parent);
            Assert.Empty(t.Crashes);
            Assert.Contains("Cumplimiento del responsable:\n10.00%", t.Screen().Replace("\r", ""));
            t.Tap("Editar");
            t.Tap("Cambiar");
            // The picker's number is looked up with Numero on the current screen instead of being
            // given as a fixed number.
            t.Pick(Numero(t, "picker"), "30");
            t.Tap("Aceptar");
            t.Tap("Aplicar cambios");
            Espera(t, "30.00%");
            // The activity opened from the agenda is the second actividades row.
            Assert.Equal(30, (double)Servidor.Store["actividades"][1]["porcentaje"]);
        }
    }
}
