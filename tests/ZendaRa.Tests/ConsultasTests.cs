/*
 * Checks the consultation screens of the "Plan Estratégico" model by driving the app through a
 * Phone: each test signs in, taps down to a section list or to a tab of the objective "Aumentar
 * los ingresos", and then reads three things. These are the rendered screen text, the notices
 * gathered by Avisos, and the lines DeviceState.Printed records for device actions such as opening
 * a file, mailing, calling or launching the browser. Some tests change Servidor.Store before
 * signing in, so the app loads the altered data. Where a notice is expected, the test takes the
 * Avisos list before the tap that should raise it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.StandIn;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace ZendaRa.Tests
{
    public class ConsultasTests : Arranque
    {
        // Objetos → "Aumentar los ingresos" (objective 2 of model 1), on its tab.
        Phone Objetivo(string usuario, string pestanna)
        {
            var t = IniciaConSesion(usuario);
            t.Tap("Plan Estratégico");
            t.Tap("Objetos");
            t.Tap("Aumentar los ingresos");
            t.Tab(pestanna);
            return t;
        }

        /// <summary>
        /// Opens a tile of the "Plan Estratégico" model for usuario, "admin" by default, and stops
        /// on that section's list, not on an element.
        /// </summary>
        Phone Seccion(string seccion, string usuario = "admin")
        {
            var t = IniciaConSesion(usuario);
            t.Tap("Plan Estratégico");
            t.Tap(seccion);
            return t;
        }

        [Fact]
        public void LosDocumentosSeListanYElTocadoSeGuardaYSeAbre()
        {
            // Documentos is reached from the objective's Más tab.
            var t = Objetivo("admin", "Más");
            t.Tap("Documentos");
            var pantalla = t.Screen();
            // Each row joins the document name and its version with " | ".
            Assert.Contains("Informe de avance | Versión: 1.0", pantalla);
            Assert.Contains("Metas de ventas | Versión: 2.1", pantalla);

            t.Tap("Metas de ventas");
            // The local copy is named after the document's title ("Metas de ventas.csv"), not
            // after the server file "metas-ventas.csv", and lands under Documents/Documentos
            // Relacionados in the app data directory.
            var ruta = Path.Combine(DeviceState.DataDirectory, "Documents", "Documentos Relacionados", "Metas de ventas.csv");
            Assert.Contains("open file " + ruta + " text/csv", DeviceState.Printed);
            // Equal bytes show that the downloaded copy is the server file unchanged.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Servidor.FilesDirectory, "metas-ventas.csv")), File.ReadAllBytes(ruta));
        }

        [Fact]
        public void SinPermisoDeAlmacenamientoAvisaYNoDescarga()
        {
            var t = Objetivo("admin", "Más");
            t.Tap("Documentos");
            // Storage is denied only after the list is shown, so only the download is refused.
            t.Set("deny", "storage");
            var avisos = Avisos(t);
            t.Tap("Informe de avance");
            Assert.Contains("Necesita permiso para acceder al almacenamiento y desplegar el documento", avisos);
            // No "open file" line at all means no document was saved and opened.
            Assert.DoesNotContain(DeviceState.Printed, l => l.StartsWith("open file"));
        }

        [Fact]
        public void LosObjetosRelacionadosSeVenPorPestannaYSeAbren()
        {
            var t = Objetivo("admin", "Más");
            t.Tap("Objetos Relacionados");
            // The first tab shown lists nothing, and the other tabs are then visited in turn.
            Assert.Contains("No hay objetos asociados", t.Screen());
            t.Tab("Indicadores");
            Assert.Contains("Ingresos por ventas | 90.00%", t.Screen());
            t.Tab("Planes de Acción");
            Assert.Contains("Expansión comercial | 45.00%", t.Screen());
            t.Tab("Riesgos");
            Assert.Contains("Pérdida de clientes clave", t.Screen());
            t.Tab("Presupuestos");
            t.Tap("Presupuesto comercial");
            var pantalla = t.Screen();
            // The budget opens on its detail page; the starred entry is the tab shown and [4] is
            // the screen number of its Responsables tab.
            Assert.Contains("*Presupuesto | [4] Responsables", pantalla);
            // The amount is in colones, with dots for thousands and a comma for decimals.
            Assert.Contains("₡12.750.000,00", pantalla);
        }

        [Fact]
        public void LosResponsablesMuestranFotoYContactoYEscribenOLlaman()
        {
            var t = Objetivo("admin", "Responsables");
            // The list row shows the full name and the evaluation to two decimals, while the tap
            // matches only part of the name.
            Assert.Contains("Ana Rodríguez Solís | Evaluación: 70.00%", t.Screen());
            t.Tap("Ana Rodríguez");
            var pantalla = t.Screen();
            Assert.Contains("(image image)", pantalla);
            Assert.Contains("+(506) 2222-3344, Ext. 120 | Oficina", pantalla);
            // Tapping the address opens the mail composer, and Back returns to the contact page
            // before the phone is tapped.
            t.Tap("ana.rs@correo.example");
            t.Back();
            t.Tap("8888-1122");
            // The subject carries the objective's name and its evaluation to one decimal (70.0%),
            // although the list shows 70.00%.
            Assert.Contains("email to ana.rs@correo.example subject Objeto: Aumentar los ingresos [70.0%] body \nEnviado desde ZendaRa", DeviceState.Printed);
            Assert.Contains("call +(506) 8888-1122", DeviceState.Printed);
        }

        [Fact]
        public void UnResponsableSinContactosAvisa()
        {
            // Ana is the responsable with id "1"; her mail text is emptied and her phone array
            // cleared before sign-in, so the app loads her with no contacts.
            var ana = Servidor.Store["responsables"].First(r => (string)r["id"] == "1");
            ana["correos"] = "";
            ((JArray)ana["telefonos"]).Clear();
            var t = Objetivo("admin", "Responsables");
            var avisos = Avisos(t);
            t.Tap("Ana Rodríguez");
            Assert.Contains("No hay información de contacto asociada al responsable seleccionado.", avisos);
        }

        [Fact]
        public void UnTableroMuestraSusElementosYAbreElTocado()
        {
            var t = Seccion("Tableros");
            Assert.Contains("Tablero de clientes", t.Screen());
            t.Tap("Tablero estratégico");
            var pantalla = t.Screen();
            // The dashboard page shows a web view whose query carries the dashboard and model ids
            // together with the signed-in user's name, user id and group id.
            Assert.Contains("web: http://127.0.0.1/ZendaRa/Dashboards/wfrmViewDashB.aspx?dashboardId=1&IdModelo=1&UserName=admin&IdUsuario=1&IdGrupo=1", pantalla);
            Assert.Contains("action: Plan: Expansión comercial (45.00%)", pantalla);
            // Tapping an element of the dashboard opens that indicator's own detail page.
            t.Tap("Indicador: Ingresos por ventas");
            pantalla = t.Screen();
            Assert.Contains("*Indicador | [3] Responsables", pantalla);
            Assert.Contains("Valor meta:", pantalla);

            // A Modelos tile replaces the main page: the dashboard, a modal page, is gone with the old one.
            t.Tap("(modelos_btn.png)");
            t.Tap("Indicadores");
            // The section title must open the screen, so nothing of the dashboard is left above
            // the new page.
            Assert.StartsWith("== Indicadores ==\n", t.Screen());
        }

        [Fact]
        public void SinPermisoDeConsultaElTableroAvisaYCerrarloVuelveALaLista()
        {
            ((JArray)Servidor.Store["seguridad"]).Add(JObject.Parse("{grupo:'2',tipo:'4',ref:'1',op:'3',valor:false}"));
            var t = Seccion("Tableros", "responsable");
            t.Tap("Tablero estratégico");
            var avisos = Avisos(t);
            t.Tap("Plan: Expansión");
            Assert.Contains("No cuenta con los permisos para consultar el detalle.", avisos);
            // After the refusal the app stays on the dashboard page.
            Assert.Equal("TablerosDetalle", t.CurrentPage.GetType().Name);
            t.Tap("(close_toolbar.png)");
            // Exactly one match shows that closing returns to a single list, not to a second copy
            // of it.
            Assert.Single(Regex.Matches(t.Screen(), "Tablero de clientes"));
        }

        [Fact]
        public void LosReportesSeListanYSeAbrenEnElNavegador()
        {
            var t = Seccion("Reportes");
            var pantalla = t.Screen();
            Assert.Contains("Avance de planes", pantalla);
            // This report must not be listed.
            Assert.DoesNotContain("Reporte heredado", pantalla);
            t.Tap("Resumen de indicadores");
            // The report URL carries Modal=1, the model and report ids, the user name and APP=1.
            Assert.Contains("browser http://127.0.0.1/ZendaRa/Reportes/wfrmReporteVista.aspx?Modal=1&IDMODELO=1&IDREPORTE=1&USUARIO=admin&APP=1", DeviceState.Printed);
            // While the browser is in front, the screen text opens with the other-app marker.
            Assert.StartsWith("(another app in front: browser", t.Screen());
            // Back in the app, the list hidden while the browser was open shows again.
            t.Back();
            Assert.Contains("Avance de planes", t.Screen());
        }

        [Fact]
        public void LosCubosSeListanYSeAbrenEnElNavegador()
        {
            var t = Seccion("Cubos");
            Assert.Contains("Cubo de ventas", t.Screen());
            t.Tap("Cubo presupuestario");
            // Only the start, a Height part and the end of the URL are checked, so the Height
            // value may sit anywhere between them.
            Assert.Contains(DeviceState.Printed, l => l.StartsWith("browser http://127.0.0.1/ZendaRa/Cubos/wfrmVisualizacionCubo.aspx?APP=1&IdCubo=2&IdModelo=1&IdUsuario=1&IdGrupo=1&Width=392.7") && l.Contains("&Height=850.9") && l.EndsWith("&device=0"));

            // From an element's Más list the cube carries the signed-in user too.
            t.Back();
            t.Tap("(modelos_btn.png)");
            t.Tap("Objetos");
            t.Tap("Aumentar los ingresos");
            t.Tab("Más");
            t.Tap("Cubos");
            t.Tap("Cubo de ventas");
            // Cubo de ventas opens with IdCubo=1, and the query still carries the user and group
            // ids.
            Assert.Contains(DeviceState.Printed, l => l.Contains("?APP=1&IdCubo=1&IdModelo=1&IdUsuario=1&IdGrupo=1&"));
        }

        [Fact]
        public void UnModeloSinReportesNiCubosAvisa()
        {
            // Both notices go to the one avisos list, taken right after sign-in; "Gestión
            // Operativa" is a model that has neither reports nor cubes.
            var t = IniciaConSesion();
            var avisos = Avisos(t);
            t.Tap("Gestión Operativa");
            t.Tap("Reportes");
            Assert.Contains("El modelo no tiene reportes.", avisos);
            t.Tap("Gestión Operativa");
            t.Tap("Cubos");
            Assert.Contains("No hay cubos asociados al modelo seleccionado.", avisos);
        }
    }
}
