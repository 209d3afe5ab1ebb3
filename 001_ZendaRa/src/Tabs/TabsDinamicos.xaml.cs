/*
 * Builds a tabbed detail page for one object, choosing its tabs from TipoObjeto and settling the
 * user's create, consult, delete and edit rights before any tab is built. The constructor copies
 * the navigation data from InfoNavegacion into properties. Unless TareaPadre is set, it then
 * starts permission checks as background tasks. Each check posts a form-encoded request through
 * VerificarDatos and writes its answer into a property of this page. The constructor blocks until
 * they finish, writes the four flags back into the same info object and hands that object to the
 * tabs that take it. btnModelos_Clicked opens a popup for choosing a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendaRa.Conexiones;
using ZendaRa.Controllers;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;

namespace ZendaRa.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabsDinamicos : TabbedPage
    {
        /// <summary>
        /// Decides both which checks run and which tabs are added; the values handled are "2", "3",
        /// "4", "5", "16", "20" and "186", and any other value yields a page with no tabs.
        /// </summary>
        public string TipoObjeto { get; set; }
        public string IdReferencia { get; set; }
        public string IdReferencia2 { get; set; }
        public string IdReferencia3 { get; set; }
        public string TipoRelacion2 { get; set; }
        public string TFormas { get; set; }
        public string IdActividad { get; set; }
        public string IdRegistro { get; set; }
        public string IdInterno { get; set; }
        public string IdGrupo { get; set; }
        public string IdModelo { get; set; }
        public string IdModeloSeleccionado { get; set; }
        public string NombreObjeto { get; set; }
        public string Porcentaje { get; set; }
        public string Evaluacion { get; set; }
        /// <summary>
        /// When true the constructor runs no checks, so PermiteCrear, PermiteBorrar and
        /// PermiteConsultar keep their default false and PermiteEditar keeps the value copied from
        /// info; those values are then written back into info.
        /// </summary>
        public bool TareaPadre { get; set; }
        public bool AgregarBtnModelos { get; set; }
        public bool PermiteEditar { get; set; }
        public bool PermiteConsultar { get; set; }
        public bool PermiteBorrar { get; set; }
        public bool PermiteCrear { get; set; }
        /// <summary>
        /// Semicolon-separated list of KEY=value pairs, either filled in with every key at 1 for
        /// administrators or taken unchanged from the periods service; ValidarPermisosPeriodos
        /// reads only the first two entries.
        /// </summary>
        public string PermisosPeriodos { get; set; }
        public bool Propuesto { get; set; }
        public bool FichaResponsables { get; set; }
        public bool PeriodoActualSeleccionado { get; set; }
        public string Administrador { get; set; }
        public string IdUsuario { get; set; }

        public TabsDinamicos(InfoNavegacion info)
        {
            InitializeComponent();
            TipoObjeto = info.TipoObjeto;
            TipoRelacion2 = info.TipoRelacion2;
            IdInterno = info.IdInterno;
            IdReferencia = info.IdReferencia;
            IdReferencia2 = info.IdReferencia2;
            IdReferencia3 = info.IdReferencia3;
            IdRegistro = info.IdRegistro;
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            PeriodoActualSeleccionado = info.PeriodoActual;
            IdActividad = info.IdActividad;
            Porcentaje = info.Porcentaje;
            Evaluacion = info.Evaluacion;
            TareaPadre = info.TareaPadre;
            AgregarBtnModelos = info.AgregarBtnModelos;
            Administrador = info.Administrador;
            NombreObjeto = info.NombreObjeto;
            PermiteEditar = info.PermiteEditar;
            IdGrupo = info.IdGrupo;
            IdUsuario = info.IdUsuario;
            TFormas = info.TFormas;
            FichaResponsables = info.FichaResponsables;
            PermiteEditar = info.PermiteEditar;


            //Nuevos permisos de edición
            if (!TareaPadre)
            {
                // The checks are started with Task.Run, so their awaits resume on thread-pool
                // threads rather than on the calling thread's context, which keeps the blocking
                // Wait calls below from waiting on a continuation that needs the blocked thread.
                var tasks = new List<Task>();
                // For a non-administrator, the four operation checks run in parallel. Each one
                // writes a different property, so they do not overwrite each other's result.
                if (Administrador == "0" && TipoObjeto != "5")
                {
                    tasks.Add(Task.Run(ValidarPermisosCrear));
                    tasks.Add(Task.Run(ValidarPermisosConsulta));
                    tasks.Add(Task.Run(ValidarPermisosBorrar));
                    tasks.Add(Task.Run(ValidarPermisosEdicion));
                }
                else if (Administrador == "0" && TipoObjeto == "5" && PermiteEditar)
                {
                    // For type 5, a non-administrator is checked against the periods service only
                    // when info already granted edit. In every other non-administrator case for
                    // type 5, the flags stay as copied; an Administrador value other than "0" or
                    // "1" likewise runs no check and grants nothing.
                    tasks.Add(Task.Run(ValidarPermisosPeriodos));
                }
                else if (Administrador == "1")
                {
                    // Administrators skip every server check and receive all rights.
                    PermiteCrear = true;
                    PermiteBorrar = true;
                    PermiteConsultar = true;
                    PermiteEditar = true;
                    // Uses the same key order as the service reply that ValidarPermisosPeriodos
                    // parses, with ET first and EA second.
                    PermisosPeriodos = "ET=1;EA=1;EVR=1;EVM=1;EVP=1;ERNG=1;EOBS=1;ECOM=1;EPS=1;";
                }
                // Types 5 and 20 copy Propuesto from info and wait for their permission checks, so
                // the flags handed to their tabs below are the checks'.
                switch (TipoObjeto)
                {
                    case "5":
                        Propuesto = info.Propuesto;
                        // Any exception from a check is swallowed, so a check that fails before
                        // its assignment leaves its flag at the earlier value. For create, consult
                        // and delete that value is false; for edit it is the value copied from
                        // info.
                        try { Task.WhenAll(tasks).Wait(); } catch (Exception) { }
                        break;
                    case "20":
                        Propuesto = info.Propuesto;
                        try { Task.WhenAll(tasks).Wait(); } catch (Exception) { }
                        break;
                    default:
                        // All types other than 5 and 20 also ask the server whether the object is
                        // proposed, in parallel with the permission checks.
                        tasks.Add(Task.Run(ValidarPropuesto));
                        var verificaciones = Task.WhenAll(tasks);
                        try
                        {
                            verificaciones.Wait();
                        }
                        catch (Exception) { }
                        break;
                }
            }
            // The flags are copied back into the same InfoNavegacion instance that is passed to
            // Presupuestos, Imagenes, Documentos, ObjetosRelacionadosTabs and PresupuestoDetalle
            // below, so those tabs receive the outcome of the checks.
            info.PermiteBorrar = PermiteBorrar;
            info.PermiteConsultar = PermiteConsultar;
            info.PermiteCrear = PermiteCrear;
            info.PermiteEditar = PermiteEditar;
            // These shared tabs are created for every type, but only those added to Children in
            // the switch below appear on the page.
            var responsables = new Responsables
            {
                IconImageSource = "responsable",
                Title = "Responsables"
            };
            var campos = new CamposAdicionales
            {
                IconImageSource = "campos",
                Title = "Campos"
            };
            var planes = new PlanesAccion
            {
                IconImageSource = "planes",
                Title = "Planes"
            };
            var presupuestos = new Presupuestos(info)
            {
                IconImageSource = "presupuesto",
                Title = "Presupuestos"
            };
            var imagenes = new Imagenes(info)
            {
                IconImageSource = "galeria",
                Title = "Imágenes"
            };
            var documentos = new Documentos(info)
            {
                IconImageSource = "documentos",
                Title = "Documentos"
            };
            var objetos = new ObjetosRelacionadosTabs(info)
            {
                IconImageSource = "objetos_relacionados.png",
                Title = "Objetos Relacionados"
            };
            var actividadesFicha = new ResponsablesFichaActividadesDetalle()
            {
                IconImageSource = "actividades",
                Title = "Actividades"
            };
            // The order of the Children.Add calls is the order the tabs are shown in; a type not
            // listed here adds nothing.
            switch (TipoObjeto)
            {
                case "2":
                    {
                        var objetivo = new ObjetivoDetalle
                        {
                            IconImageSource = "objetivo",
                            Title = "Objeto"
                        };
                        var masObjetivo = new ObjetivosDetalleMas
                        {
                            IconImageSource = "mas",
                            Title = "Más"
                        };
                        Children.Add(objetivo);
                        Children.Add(responsables);
                        Children.Add(campos);
                        Children.Add(planes);
                        Children.Add(masObjetivo);
                        break;
                    }
                case "3":
                    {
                        var indicador = new IndicadorDetalle
                        {
                            IconImageSource = "indicadores",
                            Title = "Indicador"
                        };
                        var detallesMasIndicadores = new IndicadorDetalleMas
                        {
                            IconImageSource = "mas",
                            Title = "Más"
                        };
                        Children.Add(indicador);
                        Children.Add(responsables);
                        Children.Add(campos);
                        Children.Add(planes);
                        Children.Add(detallesMasIndicadores);
                        break;
                    }
                case "4":
                    {
                        var plan = new PlanesDetalle
                        {
                            IconImageSource = "planes",
                            Title = "Plan"
                        };
                        var masDetallesPlanes = new PlanesAccionMas
                        {
                            IconImageSource = "mas",
                            Title = "Más"
                        };
                        Children.Add(plan);
                        Children.Add(responsables);
                        Children.Add(campos);
                        Children.Add(presupuestos);
                        Children.Add(masDetallesPlanes);
                        break;
                    }
                case "5":
                    {
                        // Only type 5 replaces the page title, and it does so only when a name was
                        // supplied.
                        if (!string.IsNullOrEmpty(NombreObjeto))
                        {
                            Title = NombreObjeto;
                        }
                        Children.Add(campos);
                        Children.Add(imagenes);
                        Children.Add(documentos);
                        break;
                    }
                case "16":
                    {
                        var presupuesto = new PresupuestoDetalle(info)
                        {
                            IconImageSource = "presupuesto",
                            Title = "Presupuesto"
                        };
                        Children.Add(presupuesto);
                        Children.Add(responsables);
                        Children.Add(campos);
                        Children.Add(objetos);
                        Children.Add(documentos);
                        break;
                    }
                case "20":
                    {
                        var tareas = new PlanesTareas
                        {
                            IconImageSource = "tareas",
                            Title = "Tarea"
                        };
                        var tareasMas = new PlanesTareasMas
                        {
                            IconImageSource = "mas",
                            Title = "Más"
                        };
                        Children.Add(tareas);
                        Children.Add(responsables);
                        Children.Add(campos);
                        Children.Add(presupuestos);
                        Children.Add(tareasMas);
                        break;
                    }
                // Type 186 shows only the activities tab and the images tab.
                case "186":
                    {
                        Children.Add(actividadesFicha);
                        Children.Add(imagenes);
                        break;
                    }
            }
        }
        /// <summary>
        /// Maps TipoObjeto to the entity code the service expects. Type 2 sends 249, type 3 sends
        /// 252, type 4 sends 251 and type 16 sends 250, while type 186 sends itself. Any other type
        /// matches no case, so tipoElemento stays null.
        /// </summary>
        private async Task ValidarPropuesto()
        {
            var path = "/wswelretro/wswelretro.asmx/ValidarPropuesto";

            string tipoElemento = null;

            switch (TipoObjeto)
            {
                case "2":
                    tipoElemento = "249";
                    break;
                case "3":
                    tipoElemento = "252";
                    break;
                case "4":
                    tipoElemento = "251";
                    break;
                case "16":
                    tipoElemento = "250";
                    break;
                case "186":
                    tipoElemento = "186";
                    break;
            }
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_Entidad", tipoElemento),
                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia)
            };

            // Encodes each key and value separately and joins the pairs with ampersands. For
            // example, model 12, type 2 and reference 7 produce
            // v_l_IdModelo=12&v_Entidad=249&v_l_IdReferencia=7.
            var parameters = String.Join("&", values.Select(i =>
                    WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
            );

            // Passing null for the encoding keeps StringContent's default encoding, while the
            // media type marks the body as an HTML form post.
            var content = new StringContent(parameters, null, "application/x-www-form-urlencoded");

            var verificarDatos = new VerificarDatos();
            var result = await verificarDatos.VerificaDatosWS(path, content, "Validar propuesto");
            // Convert.ToBoolean accepts only "True" or "False" in any letter case. Any other reply
            // throws FormatException, which faults this task; the constructor swallows the
            // exception, leaving Propuesto at false.
            Propuesto = Convert.ToBoolean(result);
        }

        /// <summary>
        /// Asks the entity-security service about operation 1. The consult, delete and create
        /// checks below post the same fields and differ only in the operation code (3, 2 and 0) and
        /// the property they set.
        /// </summary>
        private async Task ValidarPermisosEdicion()
        {
            var path = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_IdTipo", TipoObjeto),
                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                new KeyValuePair<string, string>("v_l_Operacion", "1")
            };

            var parameters = String.Join("&", values.Select(i =>
                    WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
            );

            var content = new StringContent(parameters, null, "application/x-www-form-urlencoded");
            var verificarDatos = new VerificarDatos();
            var result = await verificarDatos.VerificaDatosWS(path, content, "Verificación de Permisos");
            PermiteEditar = Convert.ToBoolean(result);
        }

        /// <summary>
        /// Operation code 3; the boolean reply becomes PermiteConsultar.
        /// </summary>
        private async Task ValidarPermisosConsulta()
        {
            var path = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_IdTipo", TipoObjeto),
                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                new KeyValuePair<string, string>("v_l_Operacion", "3")
            };

            var parameters = String.Join("&", values.Select(i =>
                    WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
            );

            var content = new StringContent(parameters, null, "application/x-www-form-urlencoded");
            var verificarDatos = new VerificarDatos();
            var result = await verificarDatos.VerificaDatosWS(path, content, "Verificación de Permisos");
            PermiteConsultar = Convert.ToBoolean(result);
        }

        /// <summary>
        /// Operation code 2; the boolean reply becomes PermiteBorrar.
        /// </summary>
        private async Task ValidarPermisosBorrar()
        {
            var path = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_IdTipo", TipoObjeto),
                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                new KeyValuePair<string, string>("v_l_Operacion", "2")
            };

            var parameters = String.Join("&", values.Select(i =>
                    WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
            );

            var content = new StringContent(parameters, null, "application/x-www-form-urlencoded");
            var verificarDatos = new VerificarDatos();
            var result = await verificarDatos.VerificaDatosWS(path, content, "Verificación de Permisos");
            PermiteBorrar = Convert.ToBoolean(result);
        }

        /// <summary>
        /// Operation code 0; the boolean reply becomes PermiteCrear.
        /// </summary>
        private async Task ValidarPermisosCrear()
        {
            var path = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Entidad_App";
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo),
                new KeyValuePair<string, string>("v_l_IdTipo", TipoObjeto),
                new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                new KeyValuePair<string, string>("v_l_Operacion", "0")
            };

            var parameters = String.Join("&", values.Select(i =>
                    WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
            );

            var content = new StringContent(parameters, null, "application/x-www-form-urlencoded");
            var verificarDatos = new VerificarDatos();
            var result = await verificarDatos.VerificaDatosWS(path, content, "Verificación de Permisos");
            PermiteCrear = Convert.ToBoolean(result);
        }

        /// <summary>
        /// Fetches the user group's period rights for the model and turns them into all-or-nothing
        /// values for the four flags.
        /// </summary>
        private async Task ValidarPermisosPeriodos()
        {
            var path = "/wswelretro/wswelretro.asmx/Obtiene_Seguridad_Periodos_Indicador";
            var values = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                new KeyValuePair<string, string>("v_l_IdGrupo", IdGrupo)
            };

            var parameters = String.Join("&", values.Select(i =>
                    WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value))
            );

            var content = new StringContent(parameters, null, "application/x-www-form-urlencoded");
            var verificarDatos = new VerificarDatos();
            var result = await verificarDatos.VerificaDatosWS(path, content, "Verificación de Permisos");
            // The reply may be separated by commas, semicolons or tabs, so any of them can
            // separate the KEY=value entries.
            var delimiters = new[] { ',', ';', '\t' };
            var arrayPermisos = result.Split(delimiters);
            // The entries are compared by exact, case-sensitive string value. ET=1 in the first
            // entry grants everything regardless of period.
            if (Equals(arrayPermisos[0], "ET=1"))
            {
                PermiteEditar = true;
                PermiteBorrar = true;
                PermiteConsultar = true;
                PermiteCrear = true;
            }
            else if (Equals(arrayPermisos[1], "EA=1") && PeriodoActualSeleccionado)
            {
                PermiteEditar = true;
                PermiteBorrar = true;
                PermiteConsultar = true;
                PermiteCrear = true;
            }
            else
            {
                PermiteEditar = false;
                PermiteBorrar = false;
                PermiteConsultar = false;
                PermiteCrear = false;
            }
            // Stores the raw reply, including the entries after the first two that are not
            // evaluated here.
            PermisosPeriodos = result;
        }
        /// <summary>
        /// Event handler, hence async void; it opens the model-selection popup on the popup stack
        /// with the current and selected model ids, the object type and the administrator flag.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            var popUpModelo = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador);
            await Navigation.PushPopupAsync(popUpModelo);
        }
    }
}
