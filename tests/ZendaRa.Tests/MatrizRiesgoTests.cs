/*
 * Opens the risk matrix of two models and reads the grid back from the screen text. The strategic
 * plan shows counts per probability row that change when a second quantification is picked. The
 * operations model shows no grid and must not crash.
 */
using System.Linq;
using AndroidDevice;
using Xunit;

namespace ZendaRa.Tests
{
    public class MatrizRiesgoTests : Arranque
    {
        // The matrix's rows as the screen reads them: each probability followed by its three counts.
        static string Fila(Phone telefono, string probabilidad)
        {
            // Trims every screen line, finds the row label by its trailing text, then keeps what
            // follows "] " on each of the next three lines. A cell line such as "[12] 2" gives
            // "2", so a row reads as "0 0 2".
            var lineas = telefono.Screen().Split('\n').Select(l => l.Trim()).ToList();
            var i = lineas.FindIndex(l => l.EndsWith(" " + probabilidad));
            return string.Join(" ", lineas.Skip(i + 1).Take(3).Select(l => l.Substring(l.IndexOf(']') + 2)));
        }

        [Fact]
        public void LaMatrizDeRiesgoCuentaLosRiesgosPorProbabilidadYSeveridadEnCadaCuantificacion()
        {
            var telefono = IniciaConSesion();
            telefono.Tap("Plan Estratégico 2026");
            telefono.Tap("Matriz de Riesgo");
            Assert.Contains("Menor (3.33)", telefono.Screen());
            Assert.StartsWith("== Plan Estratégico 2026 ==", telefono.Screen());
            Assert.Equal("0 0 2", Fila(telefono, "Alta (1)"));
            Assert.Equal("0 0 1", Fila(telefono, "Media (0.67)"));

            // The same three risks are still counted after picking the residual quantification,
            // but now only in the low and medium rows.
            telefono.Pick(2, "Residual total");
            Assert.Equal("1 1 0", Fila(telefono, "Baja (0.33)"));
            Assert.Equal("1 0 0", Fila(telefono, "Media (0.67)"));
            Assert.Equal("0 0 0", Fila(telefono, "Alta (1)"));
        }

        [Fact]
        public void UnModeloSinMatrizNoMuestraCuadricula()
        {
            var telefono = IniciaConSesion();
            telefono.Tap("Gestión Operativa");
            telefono.Tap("Matriz de Riesgo");
            // A model without a matrix has no probability rows, so the severity label never
            // appears.
            Assert.DoesNotContain("Menor (3.33)", telefono.Screen());
            Assert.Empty(telefono.Crashes);
        }
    }
}
