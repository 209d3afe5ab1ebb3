using System.Collections.Generic;
using System.Linq;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ZendaRa.Controllers;
using ZendaRa.PopUps;

namespace ZendaRa.Tests
{
    public class CalificacionTests : Arranque
    {
        // The 5-second notices (MensajeNotificacion) have closed by the time the device is idle: their text is kept here.
        readonly List<string> avisos = new List<string>();

        IEnumerable<JObject> Tabla(string nombre) => Servidor.Store[nombre].Cast<JObject>();

        // The responsable's panel of "Plan Estratégico 2026", its "Más" tab, then "Evaluaciones".
        Phone Evaluaciones()
        {
            var t = IniciaConSesion("responsable");
            t.Run(() => t.App.ModalPushed += (s, e) =>
            {
                if (e.Modal is MensajeNotificacion m)
                    avisos.Add(((Label)m.FindByName("LblMsg")).Text);
            });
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
            t.Tap(periodo);
            return t;
        }

        [Fact]
        public void LasEvaluacionesQueDeboCalificarMuestranSuArbolYSuDescripcion()
        {
            var t = Evaluaciones();
            var pantalla = t.Screen();
            Assert.Contains("Desempeño 2026", pantalla);
            Assert.Contains("Evaluación de competencias 2026", pantalla);
            Assert.DoesNotContain("Evaluación de jefaturas", pantalla);
            t.Hold(6);
            Assert.Contains("Evaluación anual del personal comercial.", t.Screen());
        }

        [Fact]
        public void SinEvaluacionesQueCalificarSeAvisa()
        {
            foreach (var e in Tabla("evaluaciones").Where(e => (string)e["evaluador"] == "1"))
                e["evaluador"] = "9";
            Assert.Contains("No hay evaluaciones", Evaluaciones().Screen());
        }
    }
}
