/*
 * Exercises the organizations and models tree and the objects of a model, using the records the
 * app reads from Servidor.Store. Each test logs in through Abre, which also keeps the list of
 * warnings the app raises. Tests then walk the screens by tapping text or numbered entries and
 * check the screen text, the current page type and stored preferences. Several tests change the
 * store while the app runs, to simulate going offline, another user's edit or an object in the
 * approval flow, and assert the exact warnings that follow.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZendaRa.PopUps;
using ZendaRa.Tabs;

namespace ZendaRa.Tests
{
    public class ObjetivosTests : Arranque
    {
        /// <summary>
        /// Warnings from the current session; each Abre replaces the list, so earlier sessions
        /// never leak into an assertion.
        /// </summary>
        List<string> avisos;

        /// <summary>
        /// Logs in as the given user, admin by default, and keeps that session's warning list for
        /// the test.
        /// </summary>
        Phone Abre(string usuario = "admin")
        {
            var t = IniciaConSesion(usuario);
            avisos = Avisos(t);
            return t;
        }

        /// <summary>
        /// Opens the named object of the strategic plan model through its menu and object tree, so
        /// the caller must be on the organizations tree.
        /// </summary>
        static Phone Objeto(Phone t, string objeto)
        {
            t.Tap("Plan Estratégico 2026");
            t.Tap("Objetos");
            t.Tap(objeto);
            return t;
        }

        [Fact]
        public void ElArbolMuestraOrganizacionesYModelosYUnModeloAbreSuMenu()
        {
            var t = Abre();
            var pantalla = t.Screen();
            foreach (var nodo in new[] { "Corporación Andina | 80.75%", "Sede Central | 74.74%", "Gestión Operativa | 74.74%", "Plan Estratégico 2026 | 86.76%" })
                Assert.Contains(nodo, pantalla);

            t.Type(2, "sede");
            pantalla = t.Screen();
            Assert.Contains("Gestión Operativa", pantalla);
            Assert.DoesNotContain("Plan Estratégico", pantalla);
            // The filter must be cleared first, because Plan Estratégico 2026 stays hidden while
            // "sede" is applied.
            t.Type(2, "");
            t.Tap("Plan Estratégico 2026");
            Assert.IsType<ObjetosModelo>(t.CurrentPage);
            Assert.Contains("Mis Pendientes", t.Screen());
            Assert.Equal("2", Preferences.Get("IdResponsable", null));
            Assert.Equal(1, Preferences.Get("OrdenarObjetos", 0));
        }

        [Fact]
        public void SinConexionElArbolOfreceReintentar()
        {
            // Offline mode is set before login so the first tree load fails; clearing it through
            // the phone lets Reintentar load the tree.
            Android.StandIn.DeviceState.Set("offline", "1");
            var t = IniciaConSesion();
            Assert.Contains("No fue posible obtener las organizaciones y modelos", t.Screen());
            t.Set("offline", null);
            t.Tap("Reintentar");
            Assert.Contains("Plan Estratégico 2026 | 86.76%", t.Screen());
        }

        [Fact]
        public void ElMenuModelosAbreCadaSeccion()
        {
            var t = Abre();
            t.Tap("Plan Estratégico 2026");
            t.Tap("Organizaciones y Modelos");
            Assert.IsType<ObjetosModelo>(t.CurrentPage);
            foreach (var (seccion, pagina) in new[] { ("Objetos", "ObjetivosArbol"), ("Indicadores", "Indicadores"), ("Planes de Acción", "PlanesArbolSync"),
                ("Presupuestos", "PresupuestosArbolSync"), ("Tableros Gerenciales", "Tableros"), ("Reportes", "ReportesArbol"), ("Cubos", "CubosArbol"),
                ("Panel de Responsable", "ResponsablesFicha"), ("Organizaciones y Modelos", "OrganizacionesArbolSync") })
            {
                t.Tap(seccion);
                Assert.Equal(pagina, t.CurrentPage.GetType().Name);
                if (seccion == "Panel de Responsable")
                    Assert.Contains("Carlos Méndez Vargas", t.Screen());
                // Every section except the last is left with Tap(2) so the next one can be tapped
                // from the model menu without reopening the model. The last section already opens
                // the organizations tree, where the loop ends.
                if (seccion != "Organizaciones y Modelos")
                    t.Tap(2);
            }
        }

        [Fact]
        public void ElMenuModelosAvisaDeSeccionesVaciasYDeResponsableFaltante()
        {
            var t = Abre();
            // The model is tapped again before each section because each of these sections warns
            // instead of opening, leaving the app on the organizations tree.
            foreach (var seccion in new[] { "Planes de Acción", "Panel de Responsable", "Mis Pendientes" })
            {
                t.Tap("Gestión Operativa");
                t.Tap(seccion);
            }
            // Three sections give four warnings, because the responsible panel first reports that
            // it is fetching the data and then that the user has no responsible.
            Assert.Equal(new[] { "El modelo no tiene planes de acción.", "Obteniendo los datos del responsable.",
                "El usuario actual no se encuentra relacionado a un responsable en el modelo seleccionado.",
                "Su usuario no se encuentra asociado a un responsable para este modelo." }, avisos);
            Assert.Equal("OrganizacionesArbolSync", t.CurrentPage.GetType().Name);
        }

        [Fact]
        public void MisPendientesAgrupaLoVencidoYAbreElElemento()
        {
            var t = Abre("responsable");
            t.Tap("Plan Estratégico 2026");
            t.Tap("Mis Pendientes");
            var pantalla = t.Screen();
            // Pending items are grouped under Actividades, Indicadores and Tareas, each header and
            // item on its own numbered line. The two items checked next must be left out.
            Assert.Contains("Actividades\n[4] Reunión de seguimiento comercial | 50.00% | 02/11/2026 - 06/11/2026\n[5] Indicadores\n[6] Ingresos por ventas | 90.00%\n[7] Tareas\n[8] Análisis de la competencia", pantalla);
            Assert.DoesNotContain("Visita a clientes clave", pantalla);
            Assert.DoesNotContain("Apertura de la sucursal norte", pantalla);
            t.Type(1, "compet");
            Assert.DoesNotContain("Reunión", t.Screen());

            t.Tap("Análisis de la competencia");
            // The opened item is reached through the main page's detail navigation stack. Its
            // IdReferencia is the record id "3", not the 8 it had as a screen entry.
            var tabs = Assert.IsType<TabsDinamicos>(((NavigationPage)((MenuPage)t.App.MainPage).Detail).CurrentPage);
            Assert.Equal("3", tabs.IdReferencia);
            Assert.Contains("Análisis de la competencia\n40.00%", t.Screen());
        }

        [Fact]
        public void ConVerPendientesElArbolLosAbreYSinPendientesAvisa()
        {
            // Set before login, so the tree opens the pending summary at once; Back returns to the
            // organizations tree.
            Preferences.Set("VerPendientes", true);
            var t = Abre("responsable");
            Assert.IsType<ResumenPendientes>(t.CurrentPage);
            Assert.Contains("Ingresos por ventas", t.Screen());
            t.Back();

            // Deletes every assignment of responsible "10" from the store, so the next Mis
            // Pendientes has nothing to list.
            Servidor.Store["asignaciones"].Where(a => (string)a["resp"] == "10").ToList().ForEach(a => a.Remove());
            t.Tap("Gestión Operativa");
            t.Tap("Mis Pendientes");
            // A default model id that matches none of the loaded models; its warning comes when
            // the organizations tree is opened again.
            t.Run(() => Preferences.Set("idModeloDefecto", "0"));
            t.Tap("Plan Estratégico 2026");
            t.Tap("Objetos");
            t.Tap(2);
            t.Tap("Organizaciones y Modelos");
            Assert.Equal(new[] { "No tiene pendientes para este modelo.", "Su modelo por defecto asignado no coincide con ninguno los modelos cargados." }, avisos);
        }

        [Fact]
        public void ElArbolDeObjetosMuestraLaJerarquiaYAbreUnObjeto()
        {
            var t = Abre();
            t.Tap("Plan Estratégico 2026");
            t.Tap("Objetos");
            Assert.Contains("- | Crecer de forma sostenible | 86.76% | 1\n  [5] -\n[6] Aumentar los ingresos | 70.0% | 2\n[7] Mejorar la satisfacción del cliente | 103.53% | 2", t.Screen());
            t.Type(3, "satisf");
            Assert.DoesNotContain("Aumentar", t.Screen());
            t.Type(3, "");

            t.Tap("Aumentar los ingresos");
            // An object opens inside TabsDinamicos, the parent of the current tab page, which
            // carries the object's name and id.
            Assert.Equal("Aumentar los ingresos", ((TabsDinamicos)t.CurrentPage.Parent).NombreObjeto);
            t.Back();
            t.Hold(4);
            Assert.Contains("Crecer de forma sostenible", t.Screen());
            Assert.Equal("1", ((TabsDinamicos)t.CurrentPage.Parent).IdReferencia);
        }

        [Fact]
        public void ConCargarNivelesLosObjetosHijosSeCarganAlTocar()
        {
            var t = Abre();
            // Set after login but before the object tree opens. Children are then fetched only
            // when their parent is tapped, and that tap keeps the tree page instead of opening the
            // object.
            t.Run(() => Preferences.Set("CargarNiveles", true));
            t.Tap("Plan Estratégico 2026");
            t.Tap("Objetos");
            Assert.DoesNotContain("Aumentar", t.Screen());
            t.Tap("Crecer de forma sostenible");
            Assert.Contains("Aumentar los ingresos", t.Screen());
            Assert.Equal("ObjetivosArbol", t.CurrentPage.GetType().Name);
        }

        [Fact]
        public void UnObjetoMuestraSuFichaSuDescripcionYSusIndicadores()
        {
            var t = Objeto(Abre(), "Aumentar los ingresos");
            Assert.Contains("70.0%\nAumentar los ingresos\nPerspectiva:\nFinanciera\nPeso:\n60\nAlcance del objeto\n[8] Ver Alcance del objeto", t.Screen());
            t.Tap("Ver Alcance del objeto");
            Assert.Contains("Incrementar los ingresos por ventas en un 12% anual.", t.Screen());
            t.Back();
            t.Tap("Margen operativo");
            Assert.Equal("IndicadorDetalle", t.CurrentPage.GetType().Name);
            Assert.Contains("Margen operativo", t.Screen());
        }

        [Fact]
        public void UnObjetoOcultaLoQueNoTieneYAvisaSiOtroUsuarioLoCambio()
        {
            var t = Objeto(Abre(), "Aumentar los ingresos");
            t.Back();
            t.Hold(4);
            Assert.Contains("No hay indicadores asociados", t.Screen());
            t.Tap(2);
            t.Tap("Objetos");
            t.Tap("Mejorar la satisfacción del cliente");
            // This object has no text sections, so no "Ver " button is shown.
            Assert.DoesNotContain("Ver ", t.Screen());

            // Changes object 3, the one on screen, directly in the store with a new weight and
            // timestamp. Leaving the tab and coming back reloads it, shows the new weight and
            // raises the warning once.
            var o = Servidor.Store["objetivos"].First(x => (string)x["ID"] == "3");
            o["PESO"] = "45";
            o["Timestamp"] = "0x00000000000107FF";
            t.Tab("Más");
            t.Tab("Objeto");
            Assert.Contains("Peso:\n45", t.Screen());
            Assert.Equal(new[] { "Los datos fueron modificados por otro usuario, por lo que fueron actualizados." }, avisos);
        }

        [Fact]
        public void ElMasDeUnObjetoAbreSusSeccionesYLaGeolocalizacion()
        {
            var t = Objeto(Abre(), "Aumentar los ingresos");
            t.Tab("Más");
            Assert.Contains("Presupuestos\n[9] Imágenes\n[10] Objetos Relacionados\n[11] Documentos\n[12] Cubos\n[13] Geolocalización", t.Screen());
            foreach (var (entrada, pagina) in new[] { ("Presupuestos", "Presupuestos"), ("Objetos Relacionados", "ObjetosRelacionados"), ("Documentos", "Documentos"), ("Cubos", "CubosArbol") })
            {
                t.Tap(entrada);
                Assert.Equal(pagina, t.CurrentPage.GetType().Name);
                t.Back();
            }

            t.Tap("Geolocalización");
            // An address that is not a coordinate pair leaves latitude and longitude empty, while
            // "lat,long" text fills both.
            t.Type("Dirección", "Avenida Central");
            t.Tap("Obtener puntos");
            Assert.Contains("Latitud\nLongitud", t.Screen());
            t.Type("Dirección", "9.9281,-84.0907");
            t.Tap("Obtener puntos");
            Assert.Contains("9.9281\n-84.0907", t.Screen());
        }

        [Fact]
        public void LosPermisosDelObjetoLleganASusImagenes()
        {
            // Opens the images section of the current object and taps its camera button; the
            // warning tells which rule blocked the image.
            void Camara(Phone t)
            {
                t.Tab("Más");
                t.Tap("Imágenes");
                t.Tap("camara_btn");
            }
            ((JArray)Servidor.Store["propuestos"]).Add(new JObject { ["modelo"] = "1", ["entidad"] = "249", ["ref"] = "3" });
            var t = Objeto(Abre(), "Mejorar la satisfacción del cliente");
            Assert.True(((TabsDinamicos)t.CurrentPage.Parent).PermiteEditar);
            Camara(t);
            Assert.Equal(new[] { "No puede agregar imágenes, porque el objeto está en el flujo de aprobación." }, avisos);
            // The first session is disposed before the second login. Abre then replaces the
            // warning list, so only the consulta user's warning is checked.
            t.Dispose();

            t = Objeto(Abre("consulta"), "Aumentar los ingresos");
            var tabs = (TabsDinamicos)t.CurrentPage.Parent;
            Assert.Equal((false, true, false, false), (tabs.PermiteCrear, tabs.PermiteConsultar, tabs.PermiteBorrar, tabs.PermiteEditar));
            Camara(t);
            Assert.Equal(new[] { "No cuenta con permisos para agregar nuevas imágenes." }, avisos);
        }
    }
}
