/*
 * Starts the app without logging in and checks the start page, the six side-menu entries, and that
 * the about entry opens its page.
 */
using Xunit;

namespace ZendaRa.Tests
{
    public class InicioTests : Arranque
    {
        [Fact]
        public void ElInicioMuestraLaPaginaPrincipalYElMenuLateral()
        {
            var telefono = Inicia();
            var pantalla = telefono.Screen();
            Assert.Contains("Ingresar", pantalla);
            Assert.Contains("Demostración", pantalla);

            telefono.Menu();
            pantalla = telefono.Screen();
            foreach (var entrada in new[] { "Inicio", "Configuración", "Acerca de", "Ayuda", "Contáctenos", "Cerrar Sesión" })
                Assert.Contains(entrada, pantalla);

            telefono.Tap("Acerca de");
            // The page is matched by its type name, so renaming that class breaks this check.
            Assert.Equal("AcercaDe", telefono.CurrentPage.GetType().Name);
        }
    }
}
