using System.Collections.Generic;
using System.Linq;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ZendaRa.Controllers;

namespace ZendaRa.Tests
{
    public class CalificacionTests : Arranque
    {
        /// <summary>
        /// Filled by Evaluaciones, and so by Evaluados; it holds only notices opened after sign-in
        /// and stays null in a test that reaches its screens some other way.
        /// </summary>
        List<string> avisos;

        IEnumerable<JObject> Tabla(string nombre) => Servidor.Store[nombre].Cast<JObject>();

        // The responsable's panel of "Plan Estratégico 2026", its "Más" tab, then "Evaluaciones".
        Phone Evaluaciones()
        {
            var t = IniciaConSesion("responsable");
            // Hooked before the first tap, so every notice opened on the way to the list and after
            // it is recorded.
            avisos = Avisos(t);
            t.Tap("Plan Estratégico 2026");
            t.Tap("Panel de Responsable");
            t.Tab("Más");
            t.Tap("Evaluaciones");
            return t;
        }

        // The people of one applied period of "Evaluación de competencias 2026" ("Mes: 6" or "Mes: 12").
        Phone Evaluados(string periodo = "Mes: 6 |")
        {
            var t = Evaluaciones();
            t.Tap("Evaluación de competencias 2026");
            // Callers pass the period line's text up to the " |" after the month, the form the
            // period lines take in AplicarUnPeriodoAbierto..., so "Mes: 1 |" could never pick the
            // month-12 line.
            t.Tap(periodo);
            return t;
        }

        /// <summary>
        /// The list must show the two evaluations checked here and not "Evaluación de jefaturas"; a
        /// description is not part of the first screen read and is checked only after a hold.
        /// </summary>
        [Fact]
        public void LasEvaluacionesQueDeboCalificarMuestranSuArbolYSuDescripcion()
        {
            var t = Evaluaciones();
            var pantalla = t.Screen();
            // The "\n" makes the match cover the whole header line, numbered 4, and not only its
            // start.
            Assert.Contains("[4] - | Evaluaciones\n", pantalla);
            Assert.Contains("Desempeño 2026", pantalla);
            Assert.Contains("Evaluación de competencias 2026", pantalla);
            Assert.DoesNotContain("Evaluación de jefaturas", pantalla);
            // Holding the item numbered 8 brings up the description, read from a new screen.
            t.Hold(8);
            Assert.Contains("Evaluación anual del personal comercial.", t.Screen());
        }

        [Fact]
        public void SinEvaluacionesQueCalificarSeAvisa()
        {
            // Each evaluation whose evaluador is "1" is handed to "9" before sign-in, so the
            // responsable's list comes back empty and the page shows "No hay evaluaciones".
            foreach (var e in Tabla("evaluaciones").Where(e => (string)e["evaluador"] == "1"))
                e["evaluador"] = "9";
            Assert.Contains("No hay evaluaciones", Evaluaciones().Screen());
        }

        /// <summary>
        /// Opening an evaluation lists its applied periods with their state, and the picker of
        /// periods to apply shows its options in braces, split by " | ".
        /// </summary>
        [Fact]
        public void AplicarUnPeriodoAbiertoAbreSusEvaluadosYUnoYaAplicadoSeAdvierte()
        {
            var t = Evaluaciones();
            t.Tap("Evaluación de competencias 2026");
            var pantalla = t.Screen();
            Assert.Contains("{Primer semestre 2026 (2026-06) | Segundo semestre 2026 (2026-12)}", pantalla);
            Assert.Contains("Mes: 6 | Fecha inicial: 01/01/2026 | Fecha final: 30/06/2026 | Estado: Abierto", pantalla);
            Assert.Contains("Mes: 12 | Fecha inicial: 01/07/2025 | Fecha final: 31/12/2025 | Estado: Cerrado", pantalla);
            // With the picker untouched, the period it offers already has an applied, open line
            // (month 6), so saving only warns and the period page stays open.
            t.Tap("guardar.png");
            Assert.Equal("El periodo a aplicar seleccionado ya existe", avisos.Last());
            Assert.IsType<EvaluacionesPeriodos>(t.CurrentPage);

            // Month 12 is applied only for the earlier half year on the closed line, so the second
            // semester option is new: saving opens the evaluated list for the newly applied
            // month-12 period.
            t.Pick(4, "Segundo semestre 2026 (2026-12)");
            t.Tap("guardar.png");
            pantalla = t.Screen();
            Assert.Contains("Período: 12 - 2026", pantalla);
            Assert.Contains("Fecha inicial: 01/07/2026", pantalla);
            Assert.Contains("Laura Jiménez Mora | Analista de Mercadeo", pantalla);
        }

        [Fact]
        public void SinPeriodosAbiertosNoHayQueAplicarYUnPeriodoCerradoSeAbreSoloParaLeer()
        {
            // Every period is closed before sign-in.
            foreach (var p in Tabla("periodosEvaluacion"))
                p["ESTADO"] = "Cerrado";
            var t = Evaluados("Mes: 12 |");
            var pantalla = t.Screen();
            Assert.Contains("Período: 12 - 2025", pantalla);
            // A closed period's evaluated list opens without a Guardar button.
            Assert.DoesNotContain("Guardar", pantalla);
            t.Back();
            pantalla = t.Screen();
            // Back on the period list, with no period open the page says so and shows no save
            // image.
            Assert.Contains("Sin períodos abiertos", pantalla);
            Assert.DoesNotContain("guardar.png", pantalla);
        }

        [Fact]
        public void LosEvaluadosMuestranPuestoFotoYObservacionesQueSeGuardanOSeDescartan()
        {
            var t = Evaluados();
            var pantalla = t.Screen();
            Assert.Contains("Gerencia Comercial", pantalla);
            Assert.Contains("[9] Laura Jiménez Mora | Analista de Mercadeo", pantalla);
            Assert.Contains("[11] Carlos Méndez Vargas | Gerente General", pantalla);
            // The photos are read on the phone through Get from the page's static evaluados list:
            // the Gerente General's comes as a stream image, the Analista de Mercadeo's as the
            // responsable.png file.
            var fotos = t.Get(() => EvaluacionesEvaluadosEvaluacion.evaluados.ToDictionary(e => e.NOMBRE, e => e.ImageSource));
            Assert.IsType<StreamImageSource>(fotos["Carlos Méndez Vargas"]);
            Assert.Equal("responsable.png", ((FileImageSource)fotos["Laura Jiménez Mora"]).File);
            Assert.Contains("Observaciones\n[3] (image colapsar_btn.png)\n[4] editor: Revisar las metas comerciales del semestre.", pantalla);

            // The observations editor is item 4; Guardar stores its text in the observaciones row
            // of evaluation 1 and month 6.
            t.Type(4, "Reunión de cierre el 30 de junio.");
            t.Tap("Guardar");
            Assert.Equal("Se guardaron las observaciones.", avisos.Last());
            Assert.Equal("Reunión de cierre el 30 de junio.", (string)Tabla("observaciones").Single(o => (string)o["eval"] == "1" && (int)o["mes"] == 6)["texto"]);
            // Cancelar drops the unsaved draft, and the editor shows the saved text again.
            t.Type(4, "borrador");
            t.Tap("Cancelar");
            Assert.Contains("[4] editor: Reunión de cierre el 30 de junio.", t.Screen());

            // Leaving and reopening the month-6 period shows that the saved text comes back from
            // the server and not only from the page.
            t.Back();
            t.Tap("Mes: 6 |");
            Assert.Contains("[4] editor: Reunión de cierre el 30 de junio.", t.Screen());
        }

        [Fact]
        public void ElPanelDeUnEvaluadoSeAbreDesdeSuDeslizamientoYLaBusquedaFiltraPorPuesto()
        {
            var t = Evaluados();
            // Search box 7 matches the puesto: "gerente" keeps the Gerente General and hides the
            // Analista de Mercadeo.
            t.Type(7, "gerente");
            var pantalla = t.Screen();
            Assert.Contains("Carlos Méndez Vargas", pantalla);
            Assert.DoesNotContain("Laura Jiménez Mora", pantalla);
            // Clearing the search brings the full list back, so the Analista's row is item 9 again
            // for the swipe.
            t.Type(7, "");
            // Swiping the row left shows its info image, which opens that person's panel inside
            // ResponsablesFichaTabs.
            t.Swipe(9, "left");
            t.Tap("info.png");
            Assert.IsType<ResponsablesFichaTabs>(t.CurrentPage.Parent);
            Assert.Contains("Laura Jiménez Mora", t.Screen());
        }

        // The score a sheet of "Evaluación de competencias 2026", June 2026, holds for one person and competency.
        JObject Puntuacion(string tabla, string evaluado, int comp) =>
            Tabla(tabla).Single(p => (string)p["eval"] == "1" && (string)p["evaluado"] == evaluado && (int)p["mes"] == 6 && (int)p["comp"] == comp && p["conducta"] == null);

        [Fact]
        public void EvaluarLasCompetenciasGuardaCalificacionesYComentariosQueVuelvenAlRecargar()
        {
            var t = Evaluados();
            t.Tap("Laura Jiménez Mora");
            // Before any change, item 10 shows a rating of 4.
            Assert.Contains("[10] (image rating_sel_4)", t.Screen());
            // Tapping item 14 sets the score that is saved below as escala 2 of competency 3 for
            // evaluado "3".
            t.Tap(14);
            t.Swipe(6, "left");
            t.Tap("acercade.png");
            Assert.Contains("4 | 4 | Muy bueno", t.Screen());
            t.Back();
            // Row 6 is competency 2: its comment editor opens with the stored comment, and the
            // edited text is saved on competency 2.
            t.Swipe(6, "left");
            t.Tap("comentarios.png");
            Assert.Contains("editor: Atiende bien a los clientes.", t.Screen());
            t.Type(1, "Muy atenta con los clientes.");
            t.Tap("Aceptar");
            // One tap on guardar.png saves the new score and the new comment together, both
            // checked in the puntuaciones rows.
            t.Tap("guardar.png");
            Assert.Equal("Se guardaron los cambios de la evaluación.", avisos.Last());
            Assert.Equal(2, (int)Puntuacion("puntuaciones", "3", 3)["escala"]);
            Assert.Equal("Muy atenta con los clientes.", (string)Puntuacion("puntuaciones", "3", 2)["comentario"]);

            // Reopening the sheet reads the saved scores back: item 14 now shows rating 2 and item
            // 15 none.
            t.Back();
            t.Tap("Laura Jiménez Mora");
            var pantalla = t.Screen();
            Assert.Contains("[14] (image rating_sel_2)", pantalla);
            Assert.Contains("[15] (image rating_unsel.png)", pantalla);

            // A ";" typed inside a comment keeps the comment on its own competency.
            t.Swipe(6, "left");
            t.Tap("comentarios.png");
            t.Type(1, "Atenta; puntual.");
            t.Tap("Aceptar");
            t.Tap("guardar.png");
            // The stored comment has a comma where the semicolon was typed, so the saved text
            // differs from the typed one.
            Assert.Equal("Atenta, puntual.", (string)Puntuacion("puntuaciones", "3", 2)["comentario"]);
        }

        [Fact]
        public void UnEvaluadoSinCompetenciasNoMuestraDatosYNoSePuedeGuardar()
        {
            // The puesto with id "2" loses all its competencies before sign-in; the test expects
            // the Gerente General's sheet to be the one left empty.
            Tabla("puestos").Single(p => (string)p["id"] == "2")["competencias"] = new JArray();
            var t = Evaluados();
            t.Tap("Carlos Méndez Vargas");
            var pantalla = t.Screen();
            // The save image is still shown, but disabled.
            Assert.Contains("No hay datos para mostrar", pantalla);
            Assert.Contains("(guardar.png) (disabled)", pantalla);
        }

        [Fact]
        public void EvaluarLosComportamientosCalificaLaCompetenciaPorSuPeso()
        {
            var t = Evaluados();
            t.Tap("Carlos Méndez Vargas");
            // The group header "Competencias generales" is tapped first, and the phone's Crashes
            // list must stay empty.
            t.Tap("Competencias generales");
            Assert.Empty(t.Crashes);
            t.Tap("Liderazgo");
            var pantalla = t.Screen();
            Assert.Contains("Comportamientos asociados", pantalla);
            Assert.Contains("[5] Comunica con claridad la visión", pantalla);
            Assert.Contains("[11] Delega con criterio", pantalla);
            // Items 9 and 13 set the scores of the two behaviours, saved in that order as 4 and 2
            // in puntuacionesConducta for evaluado "2".
            t.Tap(9);
            t.Tap(13);
            t.Tap("guardar.png");
            Assert.Equal(new[] { 4, 2 }, Tabla("puntuacionesConducta").Where(p => (string)p["evaluado"] == "2").Select(p => (int)p["escala"]));
            // From behaviour scores 4 and 2, the competency's own row in puntuaciones comes out as
            // 3.
            Assert.Equal(3, (int)Puntuacion("puntuaciones", "2", 1)["escala"]);
            // Back on the sheet, item 16 shows that competency at rating 3.
            t.Back();
            pantalla = t.Screen();
            Assert.Contains("[16] (image rating_sel_3)", pantalla);
            Assert.Contains("[17] (image rating_unsel.png)", pantalla);
        }
    }
}
