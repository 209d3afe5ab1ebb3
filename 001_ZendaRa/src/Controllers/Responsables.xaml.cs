/*
 * Code-behind for a page that lists the people responsible for one item, labelled in its rows as
 * "Objeto", "Indicador", "Plan", "Presupuesto" or "Tarea" and chosen by TipoObjeto "2", "3", "4",
 * "16" or "20". OnAppearing copies the item's identifiers from the parent tab container and calls
 * Conexion. Conexion posts form-encoded parameters to one web service method, deserializes the
 * JSON reply, fills Resp with display rows and Telefonos with phone rows, and then loads each
 * person's photo one at a time. The list control groups and sorts Resp by ROL, and the search bar
 * filters it by name. Tapping a person gathers their emails from Resp and their phones from
 * Telefonos into the static InfoContacto, then opens a contact popup, or a warning when nothing
 * was found.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.Tabs;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.DataSource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Responsables : ContentPage    
    {
        /// <summary>
        /// Request identifiers copied from the parent TabsDinamicos in OnAppearing and sent as form
        /// fields by Conexion. The Administrador field is hidden inside Conexion by a local of the
        /// same name, so the value posted there comes from the model lookup, not from this field.
        /// </summary>
        public string TipoObjeto, IdReferencia, IdReferencia2, IdModelo, idGrupo, Administrador;
        /// <summary>
        /// Static, so one collection is shared by every instance of the page. Handle_ItemTapped
        /// replaces it with a new collection on each tap, before the contact popup is built.
        /// </summary>
        public static ObservableCollection<ResponsablesInfoContactoViewModel> InfoContacto { get; set; }

        /// <summary>
        /// The SearchBar that last raised TextChanged. FilterResponsables reads its Text. It stays
        /// null until the first keystroke, and until then every row passes the filter.
        /// </summary>
        private SearchBar searchBar;
        /// <summary>
        /// Set to the RES_IDRESPONSABLE of the last tapped non-header row.
        /// </summary>
        public string idSeleccionado;

        /// <summary>
        /// Display rows bound to listaResponsables. Conexion replaces this collection on every
        /// load, and Handle_ItemTapped scans it for the tapped person's emails.
        /// </summary>
        public ObservableCollection<ResponsablesViewModel> Resp;
        /// <summary>
        /// Phone rows for every person of the current item, matched to a person by IDResponsable on
        /// tap. It stays null until a reply carries a phone list. A later reply without one leaves
        /// the earlier rows in place.
        /// </summary>
        public ObservableCollection<ResponsablesTelefonosViewModel> Telefonos;

        public Responsables()
        {
            // Builds the XAML controls (listaResponsables, BusyIndicator, Mensaje and others) that
            // the rest of the class reads. It must run before any of them are touched.
            InitializeComponent();
            // Both collections start as null. Data only arrives when OnAppearing runs Conexion,
            // not at construction.
            Resp = null;
            Telefonos = null;      
        }

        #region
        /// <summary>
        /// Runs on every text change. It reapplies the filter so the list matches the current text.
        /// </summary>
        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps a reference to the bar so the filter predicate, which only receives the row
            // object, can read the text.
            searchBar = sender as SearchBar;
            // DataSource can be null before the list has items, in which case there is nothing to
            // filter.
            if (this.listaResponsables.DataSource != null)
            {
                this.listaResponsables.DataSource.Filter = FilterResponsables;
                // Setting Filter alone does not re-evaluate rows already shown, so RefreshFilter
                // runs the predicate over every item again.
                this.listaResponsables.DataSource.RefreshFilter();
            }
        }

        // Buscador que filtra por Respomsable
        bool FilterResponsables(object obj)
        {
            // Before any typing, or with a null Text, every row is kept.
            if (searchBar == null || searchBar.Text == null)
            {
                return true;
            }
            else if ((obj as ResponsablesViewModel).RESPONSABLE.ToLower().Contains(searchBar.Text.ToLower()))
            {
                // The match is a case-insensitive substring on RESPONSABLE. Typing "ana" keeps
                // "Ana López" and "Mariana". An empty text matches every row, because any string
                // contains "".
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        /// <summary>
        /// Builds the contact list for the tapped person and shows it in a popup. Emails come from
        /// the matching rows of Resp. Phones come from the matching rows of Telefonos. With
        /// neither, a warning popup is shown instead.
        /// </summary>
        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {

            // Taps on the ROL group headers carry no ResponsablesViewModel, so they are ignored.
            if (e.ItemType != Syncfusion.ListView.XForms.ItemType.GroupHeader)
            {
                var objeto = e.ItemData as ResponsablesViewModel;
                idSeleccionado = objeto.RES_IDRESPONSABLE;
                var id = objeto.RES_IDRESPONSABLE;
                // Starts a fresh list for every tap, so contacts from a previously tapped person
                // never carry over.
                InfoContacto = new ObservableCollection<ResponsablesInfoContactoViewModel>();

                // Every row of Resp with the same id contributes its emails. If a person appears
                // in several rows, their emails are added once per row.
                for (int i = 0; i < Resp.Count; i++)
                {
                    // The static object.Equals compares the two id strings by value and treats two
                    // nulls as equal.
                    if (Equals(Resp[i].RES_IDRESPONSABLE, id))
                    {
                        // The null-conditional keeps a missing CORREOS value from throwing. The
                        // whitespace check then skips it.
                        var CadenaCorreos = Resp[i].CORREOS?.ToString();

                        if (!string.IsNullOrWhiteSpace(CadenaCorreos))
                        {
                            char[] Delimitadores = { ',', ';', '\t' };

                            string[] listCorreos = CadenaCorreos.Split(Delimitadores);

                            foreach (string correo in listCorreos)
                            {
                                // Each email becomes a row with TipoContacto "correo". The address
                                // is used both as the heading and as the value.
                                InfoContacto.Add(new ResponsablesInfoContactoViewModel()
                                {
                                    TipoContacto = "correo",
                                    Objeto = Resp[i].OBJETO,
                                    NombreObjeto = Resp[i].NOMBRE_OBJETO,
                                    Cumplimiento = Resp[i].CUMPLIMIENTO,
                                    Correo = correo,
                                    Encabezado = correo,
                                    IconSource = "email.png"
                                });
                            }
                        }

                    }
                }

                // Telefonos is null when no reply has carried phones. In that case only emails are
                // gathered.
                if (Telefonos != null)
                {
                    for (int i = 0; i < Telefonos.Count; i++)
                    {
                        if (Equals(Telefonos[i].IDResponsable, id))
                        {
                            string telefono = null;

                            // The four branches cover every combination of area code and
                            // extension, so telefono is always assigned. With CodArea "52",
                            // Telefono "5551234" and Extension "12", the heading is "+(52)
                            // 5551234, Ext. 12".
                            if (!string.IsNullOrWhiteSpace(Telefonos[i].CodArea) && !string.IsNullOrWhiteSpace(Telefonos[i].Extension))
                            {
                                telefono = string.Format("+({0}) {1}, Ext. {2}", Telefonos[i].CodArea, Telefonos[i].Telefono, Telefonos[i].Extension);
                            }
                            else if (string.IsNullOrWhiteSpace(Telefonos[i].CodArea) && !string.IsNullOrWhiteSpace(Telefonos[i].Extension))
                            {
                                // With no area code, the number and extension are joined by a bare
                                // comma. "5551234" and "12" give "5551234,12".
                                telefono = string.Format("{0},{1}", Telefonos[i].Telefono, Telefonos[i].Extension);
                            }
                            else if (!string.IsNullOrWhiteSpace(Telefonos[i].CodArea) && string.IsNullOrWhiteSpace(Telefonos[i].Extension))
                            {
                                // With an area code and no extension, "52" and "5551234" give
                                // "+(52) 5551234".
                                telefono = string.Format("+({0}) {1}", Telefonos[i].CodArea, Telefonos[i].Telefono);
                            }
                            else if (string.IsNullOrWhiteSpace(Telefonos[i].CodArea) && string.IsNullOrWhiteSpace(Telefonos[i].Extension))
                            {
                                // With neither part, the heading is the number alone.
                                telefono = string.Format("{0}", Telefonos[i].Telefono);
                            }

                            // Phone rows keep the raw parts alongside the formatted heading, with
                            // TipoContacto "tel".
                            InfoContacto.Add(new ResponsablesInfoContactoViewModel()
                            {
                                TipoContacto = "tel",
                                Encabezado = telefono,
                                CodArea = Telefonos[i].CodArea,
                                Telefono = Telefonos[i].Telefono,
                                Extension = Telefonos[i].Extension,
                                Descripcion = Telefonos[i].Descripcion,
                                IconSource = "contactenos.png"
                            });
                        }
                    }

                }


                // Zero means no email strings and no phone rows matched this id.
                if(InfoContacto.Count == 0)
                {
                    MensajeNotificacion modal = new MensajeNotificacion("W", "No hay información de contacto asociada al responsable seleccionado.");
                    await Navigation.PushPopupAsync(modal);
                }
                else
                {
                    // The popup's header labels and image are set directly from the tapped row.
                    // The row's Imagen is the downloaded photo if that load has finished,
                    // otherwise the default icon.
                    var popupContacto = new ResponsableInfoContacto();
                    popupContacto.LblTitle.Text = objeto.RESPONSABLE;
                    popupContacto.LblRol.Text = objeto.ROL;
                    popupContacto.XfImage.Source = objeto.Imagen;
                    await Navigation.PushPopupAsync(popupContacto);
                }
            }
        }



        /// <summary>
        /// Loads the responsible people for the current item. It is async void, so callers do not
        /// wait for it. Every failure inside it lands in the outer catch, which shows an error and
        /// the retry button. The branches for the item types are independent ifs, so exactly one of
        /// them runs for a matching TipoObjeto, and none runs otherwise.
        /// </summary>
        async void Conexion()
        {
            try
            {
                // Starts Resp empty. If TipoObjeto matches no branch, or the chosen branch adds
                // nothing, Resp.Count stays 0 and the "no hay responsables" message is shown.
                Resp = new ObservableCollection<ResponsablesViewModel>();

                // This local hides the Administrador field. The value posted below is null unless
                // a model in the loop matches.
                string Administrador = null;

                int cantidadModelos = OrganizacionesArbolSync.Modelos.Count;
                for (int p = 0; p < cantidadModelos; p++)
                {
                    // The model Id loses its first character and its leading zeros before being
                    // compared with IdModelo. An Id of "X0042" becomes "42", which matches
                    // IdModelo "42". An empty Id throws in Substring and reaches the outer catch.
                    if (Equals(OrganizacionesArbolSync.Modelos[p].Id.Substring(1).TrimStart(new Char[] { '0' }), IdModelo))
                    {
                        // If several models match, the last one wins.
                        Administrador = OrganizacionesArbolSync.Modelos[p].Administrador.ToString();
                    }
                }
                // Each branch below checks its lists in its own way. Objective, plan and budget
                // check for null. Indicator uses Count > 0 on its people list, so a null people
                // list throws into the outer catch. Task checks nothing.
                if (Equals(TipoObjeto, "2"))
                {
                    // Type "2" fetches the item card. Its reply carries the item itself in
                    // Objetos, the people in Responsables, and their phones in Telefonos.
                    string Url = "/wswelretro/wswelretro.asmx/Obtiene_FichaObjeto_App";
                    var Parametros = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdObjetivo", IdReferencia),
                        new KeyValuePair<string, string>("v_l_IdGrupo", idGrupo),
                        new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                    });

                    ConexionWebService con = new ConexionWebService();
                    // Awaits the HTTP reply as a string that holds the JSON, which is deserialized
                    // on the next line.
                    var result = await con.ObtieneDatos(Url, Parametros, "Objetos");

                    // A null reply or a missing data object throws when dereferenced below, and
                    // the outer catch handles it.
                    ObjetivosRootObject Datos = JsonConvert.DeserializeObject<ObjetivosRootObject>(result);

                    if (Datos.data.Responsables != null)
                    {
                        // Replaces the collection again, so only this reply's people are listed.
                        Resp = new ObservableCollection<ResponsablesViewModel>();

                        int Temps = Datos.data.Responsables.Count;
                        for (int i = 0; i < Temps; i++)
                        {
                            // Per-row defaults. The colors are always white, and the visibility
                            // flags are the strings "true" or "false", switched off below when a
                            // value is absent.
                            var colorCorreo = "#FFFFFF";
                            var colorTel = "#FFFFFF";
                            string cumpVisible = "true";
                            string horaVisible = "true";
                            string fechaVisible = "true";
                            // A blank role is turned into a single space below, so those people
                            // still group under one header when the list groups by ROL.
                            string nombreRol = Datos.data.Responsables[i].ROL;

                            DateTime inicio = Datos.data.Responsables[i].FECHAINICIAL;
                            DateTime final = Datos.data.Responsables[i].FECHAFINAL;

                            // Joins the two dates as text, for example "05/03/2024 - 30/06/2024".
                            // A date left at its default DateTime prints as "01/01/0001", which
                            // the check below uses to hide the date range.
                            string fechasComb = string.Format("{0:dd/MM/yyyy}", inicio) + " - " + string.Format("{0:dd/MM/yyyy}", final);

                            // An empty percentage hides the compliance field for this person. A
                            // missing time unit hides the hours field.
                            if (String.IsNullOrEmpty(Datos.data.Responsables[i].CUMPLIMIENTO))
                            {
                                cumpVisible = "false";
                            }
                            if (String.IsNullOrEmpty(Datos.data.Responsables[i].UNIDADTIEMPO))
                            {
                                horaVisible = "false";
                            }
                            if (fechasComb.Contains("01/01/0001"))
                            {
                                fechaVisible = "false";
                            }
                            if (string.IsNullOrWhiteSpace(nombreRol))
                            {
                                nombreRol = " ";
                            }

                            // Every row repeats the item's name and its overall compliance from
                            // Objetos[0]. An empty Objetos list throws and reaches the outer
                            // catch. The compliance text takes the shape " [75%]".
                            Resp.Add(new ResponsablesViewModel()
                            {
                                ID_OBJETO = Datos.data.Objetos[0].ID.ToString(),
                                NOMBRE_OBJETO = Datos.data.Objetos[0].OBJETIVO,
                                OBJETO = "Objeto: ",
                                CUMPLIMIENTO = " [" + Datos.data.Objetos[0].CUMPLIMIENTO.ToString() + "%]",
                                TIPO_OBJETO = "2",
                                RES_IDRESPONSABLE = Datos.data.Responsables[i].RES_IDRESPONSABLE,
                                RESPONSABLE = Datos.data.Responsables[i].RESPONSABLE,
                                ROL = nombreRol,
                                COMENTARIOS = Datos.data.Responsables[i].COMENTARIOS,

                                CumpResp = Datos.data.Responsables[i].CUMPLIMIENTO,
                                UNIDADTIEMPO = Datos.data.Responsables[i].UNIDADTIEMPO,
                                FECHAINICIAL = inicio,
                                FECHAFINAL = final,
                                FechasComb = fechasComb,

                                TELEFONOS = Datos.data.Responsables[i].TELEFONOS,
                                CORREOS = Datos.data.Responsables[i].CORREOS,
                                IconSource = "responsable.png",

                                colorCorreo = colorCorreo,
                                colorTelefono = colorTel,
                                ColorHexa = "White",
                                CumpVisible = cumpVisible,
                                HoraVisible = horaVisible,
                                FechaVisible = fechaVisible,
                                Imagen = ImageSource.FromFile("responsable.png")

                            });
                        }

                        // Phones are replaced only when the reply includes a list. A null list
                        // leaves Telefonos as an earlier load set it.
                        if (Datos.data.Telefonos != null)
                        {
                            Telefonos = new ObservableCollection<ResponsablesTelefonosViewModel>();

                            int TempTel = Datos.data.Telefonos.Count;
                            for (int i = 0; i < TempTel; i++)
                            {
                                Telefonos.Add(new ResponsablesTelefonosViewModel()
                                {
                                    IDObjeto = Datos.data.Telefonos[i].IDObjeto,
                                    TipoObjeto = Datos.data.Telefonos[i].TipoObjeto,
                                    IDResponsable = Datos.data.Telefonos[i].IDResponsable,
                                    CodArea = Datos.data.Telefonos[i].CodArea,
                                    Telefono = Datos.data.Telefonos[i].Telefono,
                                    Descripcion = Datos.data.Telefonos[i].Descripcion,
                                    Extension = Datos.data.Telefonos[i].Extension

                                });
                            }
                        }

                    }
                }
                if (Equals(TipoObjeto, "3"))
                {
                    // Type "3" fetches indicators with a v_l_Tipo of "0". The people come from
                    // ResponsablesIndicador and the item from Indicadores[0].
                    string Url = "/wswelretro/wswelretro.asmx/Obtiene_Indicadores_App";
                    var Parametros = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                        new KeyValuePair<string, string>("v_l_Tipo", "0"),
                        new KeyValuePair<string, string>("v_l_IdGrupo", idGrupo ),
                        new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                    });

                    ConexionWebService con = new ConexionWebService();
                    var result = await con.ObtieneDatos(Url, Parametros, "Responsables");

                    IndicadoresRootObject Datos = JsonConvert.DeserializeObject<IndicadoresRootObject>(result);

                    // An empty list skips the whole block. Resp stays the empty collection created
                    // at the start, and the page ends on the "no hay responsables" message.
                    if (Datos.data.ResponsablesIndicador.Count > 0)
                    {
                        Resp = new ObservableCollection<ResponsablesViewModel>();

                        int Temps = Datos.data.ResponsablesIndicador.Count;
                        for (int i = 0; i < Temps; i++)
                        {
                            var colorCorreo = "#FFFFFF";
                            var colorTel = "#FFFFFF";
                            string cumpVisible = "true";
                            string horaVisible = "true";
                            string fechaVisible = "true";
                            string nombreRol = Datos.data.ResponsablesIndicador[i].ROL;

                            DateTime inicio = Datos.data.ResponsablesIndicador[i].FECHAINICIAL;
                            DateTime final = Datos.data.ResponsablesIndicador[i].FECHAFINAL;

                            string fechasComb = string.Format("{0:dd/MM/yyyy}", inicio) + " - " + string.Format("{0:dd/MM/yyyy}", final);

                            if (string.IsNullOrWhiteSpace(nombreRol))
                            {
                                nombreRol = " ";
                            }

                            if (string.IsNullOrEmpty(Datos.data.ResponsablesIndicador[i].CUMPLIMIENTO))
                            {
                                cumpVisible = "false";
                            }
                            if (string.IsNullOrEmpty(Datos.data.ResponsablesIndicador[i].UNIDADTIEMPO))
                            {
                                horaVisible = "false";
                            }
                            if (fechasComb.Contains("01/01/0001"))
                            {
                                fechaVisible = "false";
                            }

                            // The indicator row uses the page's own IdReferencia as its object id,
                            // not an id from the reply.
                            Resp.Add(new ResponsablesViewModel()
                            {
                                ID_OBJETO = IdReferencia,
                                NOMBRE_OBJETO = Datos.data.Indicadores[0].NOMBREIND.ToString(),
                                OBJETO = "Indicador: ",
                                CUMPLIMIENTO = " [" + Datos.data.Indicadores[0].CUMPINDICADOR.ToString() + "%]",
                                TIPO_OBJETO = "3",
                                RES_IDRESPONSABLE = Datos.data.ResponsablesIndicador[i].RES_IDRESPONSABLE,
                                RESPONSABLE = Datos.data.ResponsablesIndicador[i].RESPONSABLE,
                                ROL = nombreRol,
                                CumpResp = Datos.data.ResponsablesIndicador[i].CUMPLIMIENTO,
                                COMENTARIOS = Datos.data.ResponsablesIndicador[i].COMENTARIOS,
                                UNIDADTIEMPO = Datos.data.ResponsablesIndicador[i].UNIDADTIEMPO,
                                FECHAINICIAL = inicio,
                                FECHAFINAL = final,
                                FechasComb = fechasComb,

                                TELEFONOS = Datos.data.ResponsablesIndicador[i].TELEFONOS,
                                CORREOS = Datos.data.ResponsablesIndicador[i].CORREOS,
                                colorCorreo = colorCorreo,
                                colorTelefono = colorTel,
                                IconSource = "responsable.png",
                                ColorHexa = "White",
                                CumpVisible = cumpVisible,
                                HoraVisible = horaVisible,
                                FechaVisible = fechaVisible,
                                Imagen = ImageSource.FromFile("responsable.png")

                            });
                        }

                        // Here an empty phone list is also skipped, so it too leaves the earlier
                        // Telefonos untouched.
                        if (Datos.data.TelefonosIndicador != null && Datos.data.TelefonosIndicador.Count > 0)
                        {
                            Telefonos = new ObservableCollection<ResponsablesTelefonosViewModel>();

                            int TempTel = Datos.data.TelefonosIndicador.Count;
                            for (int i = 0; i < TempTel; i++)
                            {
                                // The ids are converted with ToString, so the tap handler's
                                // object.Equals compares them as text against RES_IDRESPONSABLE.
                                Telefonos.Add(new ResponsablesTelefonosViewModel()
                                {
                                    IDObjeto = Datos.data.TelefonosIndicador[i].IDObjeto.ToString(),
                                    TipoObjeto = Datos.data.TelefonosIndicador[i].TipoObjeto.ToString(),
                                    IDResponsable = Datos.data.TelefonosIndicador[i].IDResponsable.ToString(),
                                    CodArea = Datos.data.TelefonosIndicador[i].CodArea,
                                    Telefono = Datos.data.TelefonosIndicador[i].Telefono,
                                    Descripcion = Datos.data.TelefonosIndicador[i].Descripcion,
                                    Extension = Datos.data.TelefonosIndicador[i].Extension
                                });
                            }
                        }
                    }
                }
                if (Equals(TipoObjeto, "4"))
                {
                    // Type "4" fetches action plans. The request has the same parameter shape as
                    // the indicator call.
                    string Url = "/wswelretro/wswelretro.asmx/Obtiene_Planes_App";
                    var Parametros = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                        new KeyValuePair<string, string>("v_l_Tipo", "0"),
                        new KeyValuePair<string, string>("v_l_IdGrupo", idGrupo ),
                        new KeyValuePair<string, string>("v_l_Administrador", Administrador)
                    });

                    ConexionWebService con = new ConexionWebService();
                    // The reply's people come from ResponsablesPlanes, and the plan's name and
                    // compliance come from Planes[0].
                    var result = await con.ObtieneDatos(Url, Parametros, "Plan de Acción");

                    PlanesRootObject Datos = JsonConvert.DeserializeObject<PlanesRootObject>(result);

                    // A null people list skips this block. Resp stays empty and the "no hay
                    // responsables" message follows.
                    if (Datos.data.ResponsablesPlanes != null)
                    {
                        Resp = new ObservableCollection<ResponsablesViewModel>();

                        int Temps = Datos.data.ResponsablesPlanes.Count;
                        for (int i = 0; i < Temps; i++)
                        {
                            var colorCorreo = "#FFFFFF";
                            var colorTel = "#FFFFFF";
                            string cumpVisible = "true";
                            string horaVisible = "true";
                            string fechaVisible = "true";
                            string nombreRol = Datos.data.ResponsablesPlanes[i].ROL;

                            DateTime inicio = Datos.data.ResponsablesPlanes[i].FECHAINICIAL;
                            DateTime final = Datos.data.ResponsablesPlanes[i].FECHAFINAL;

                            string fechasComb = string.Format("{0:dd/MM/yyyy}", inicio) + " - " + string.Format("{0:dd/MM/yyyy}", final);

                            if (string.IsNullOrWhiteSpace(nombreRol))
                            {
                                nombreRol = " ";
                            }

                            if (string.IsNullOrEmpty(Datos.data.ResponsablesPlanes[i].CUMPLIMIENTO))
                            {
                                cumpVisible = "false";
                            }
                            if (string.IsNullOrEmpty(Datos.data.ResponsablesPlanes[i].UNIDADTIEMPO))
                            {
                                horaVisible = "false";
                            }
                            if (fechasComb.Contains("01/01/0001"))
                            {
                                fechaVisible = "false";
                            }

                            // Plan rows also take their object id from IdReferencia. An empty
                            // Planes list throws into the outer catch.
                            Resp.Add(new ResponsablesViewModel()
                            {
                                ID_OBJETO = IdReferencia,
                                NOMBRE_OBJETO = Datos.data.Planes[0].Plan_Accion,
                                OBJETO = "Plan: ",
                                CUMPLIMIENTO = " [" + Datos.data.Planes[0].Cumplimiento.ToString() + "%]",
                                TIPO_OBJETO = "4",
                                RES_IDRESPONSABLE = Datos.data.ResponsablesPlanes[i].RES_IDRESPONSABLE,
                                RESPONSABLE = Datos.data.ResponsablesPlanes[i].RESPONSABLE,
                                ROL = nombreRol,
                                CumpResp = Datos.data.ResponsablesPlanes[i].CUMPLIMIENTO,
                                COMENTARIOS = Datos.data.ResponsablesPlanes[i].COMENTARIOS,
                                UNIDADTIEMPO = Datos.data.ResponsablesPlanes[i].UNIDADTIEMPO,
                                FECHAINICIAL = inicio,
                                FECHAFINAL = final,
                                FechasComb = fechasComb,

                                TELEFONOS = Datos.data.ResponsablesPlanes[i].TELEFONOS,
                                CORREOS = Datos.data.ResponsablesPlanes[i].CORREOS,
                                colorCorreo = colorCorreo,
                                colorTelefono = colorTel,
                                IconSource = "responsable.png",
                                ColorHexa = "White",
                                CumpVisible = cumpVisible,
                                HoraVisible = horaVisible,
                                FechaVisible = fechaVisible,
                                Imagen = ImageSource.FromFile("responsable.png")

                            });
                        }

                        // Phone ids are converted with ToString, so the tap handler's
                        // object.Equals compares them as text.
                        if (Datos.data.TelefonosPlanes != null)
                        {
                            Telefonos = new ObservableCollection<ResponsablesTelefonosViewModel>();

                            int TempTel = Datos.data.TelefonosPlanes.Count;
                            for (int i = 0; i < TempTel; i++)
                            {
                                Telefonos.Add(new ResponsablesTelefonosViewModel()
                                {
                                    IDObjeto = Datos.data.TelefonosPlanes[i].IDObjeto.ToString(),
                                    TipoObjeto = Datos.data.TelefonosPlanes[i].TipoObjeto.ToString(),
                                    IDResponsable = Datos.data.TelefonosPlanes[i].IDResponsable.ToString(),
                                    CodArea = Datos.data.TelefonosPlanes[i].CodArea,
                                    Telefono = Datos.data.TelefonosPlanes[i].Telefono,
                                    Descripcion = Datos.data.TelefonosPlanes[i].Descripcion,
                                    Extension = Datos.data.TelefonosPlanes[i].Extension
                                });
                            }
                        }
                    }
                }
                if (Equals(TipoObjeto, "16"))
                {
                    // Type "16" fetches budgets. It is the only call that also sends
                    // IdReferencia2, as v_l_IdReferencia2.
                    string Url = "/wswelretro/wswelretro.asmx/Obtiene_Presupuestos_App";
                    var Parametros = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                        new KeyValuePair<string, string>("v_l_Tipo", "0"),
                        new KeyValuePair<string, string>("v_l_IdGrupo", idGrupo ),
                        new KeyValuePair<string, string>("v_l_Administrador", Administrador),
                        new KeyValuePair<string, string>("v_l_IdReferencia2", IdReferencia2)
                    });

                    ConexionWebService con = new ConexionWebService();
                    var result = await con.ObtieneDatos(Url, Parametros, "Presupuestos");

                    PresupuestosRootObject Datos = JsonConvert.DeserializeObject<PresupuestosRootObject>(result);

                    // A null people list skips this block, leaving Resp empty for the message at
                    // the end.
                    if (Datos.data.ResponsablesPresupuestos != null)
                    {
                        Resp = new ObservableCollection<ResponsablesViewModel>();

                        int Temps = Datos.data.ResponsablesPresupuestos.Count;
                        for (int i = 0; i < Temps; i++)
                        {
                            var colorCorreo = "#FFFFFF";
                            var colorTel = "#FFFFFF";
                            string cumpVisible = "true";
                            string horaVisible = "true";
                            string fechaVisible = "true";
                            string nombreRol = Datos.data.ResponsablesPresupuestos[i].ROL;

                            DateTime inicio = Datos.data.ResponsablesPresupuestos[i].FECHAINICIAL;
                            DateTime final = Datos.data.ResponsablesPresupuestos[i].FECHAFINAL;

                            string fechasComb = string.Format("{0:dd/MM/yyyy}", inicio) + " - " + string.Format("{0:dd/MM/yyyy}", final);

                            if (string.IsNullOrWhiteSpace(nombreRol))
                            {
                                nombreRol = " ";
                            }

                            if (string.IsNullOrEmpty(Datos.data.ResponsablesPresupuestos[i].CUMPLIMIENTO))
                            {
                                cumpVisible = "false";
                            }
                            if (string.IsNullOrEmpty(Datos.data.ResponsablesPresupuestos[i].UNIDADTIEMPO))
                            {
                                horaVisible = "false";
                            }
                            if (fechasComb.Contains("01/01/0001"))
                            {
                                fechaVisible = "false";
                            }

                            // Budget rows take their object id from the reply's IdPresupuesto.
                            // They are the only rows that set RSP_IDPADRE.
                            Resp.Add(new ResponsablesViewModel()
                            {
                                NOMBRE_OBJETO = Datos.data.Presupuestos[0].Presupuesto,
                                OBJETO = "Presupuesto: ",
                                CUMPLIMIENTO = " [" + Datos.data.Presupuestos[0].Cumplimiento.ToString() + "%]",
                                ID_OBJETO = Datos.data.Presupuestos[0].IdPresupuesto.ToString(),
                                TIPO_OBJETO = "16",
                                RES_IDRESPONSABLE = Datos.data.ResponsablesPresupuestos[i].RES_IDRESPONSABLE,
                                RESPONSABLE = Datos.data.ResponsablesPresupuestos[i].RESPONSABLE,
                                ROL = nombreRol,
                                CumpResp = Datos.data.ResponsablesPresupuestos[i].CUMPLIMIENTO,
                                COMENTARIOS = Datos.data.ResponsablesPresupuestos[i].COMENTARIOS,
                                UNIDADTIEMPO = Datos.data.ResponsablesPresupuestos[i].UNIDADTIEMPO,
                                FECHAINICIAL = inicio,
                                FECHAFINAL = final,
                                FechasComb = fechasComb,
                                RSP_IDPADRE = Datos.data.ResponsablesPresupuestos[i].RSP_IDPADRE,

                                TELEFONOS = Datos.data.ResponsablesPresupuestos[i].TELEFONOS,
                                CORREOS = Datos.data.ResponsablesPresupuestos[i].CORREOS,
                                colorCorreo = colorCorreo,
                                colorTelefono = colorTel,
                                IconSource = "responsable.png",
                                ColorHexa = "White",
                                CumpVisible = cumpVisible,
                                HoraVisible = horaVisible,
                                FechaVisible = fechaVisible,
                                Imagen = ImageSource.FromFile("responsable.png")

                            });
                        }

                        // Phone fields are copied as they arrive. The tap handler matches
                        // IDResponsable against the tapped person's id with object.Equals.
                        if (Datos.data.TelefonosPresupuestos != null)
                        {
                            Telefonos = new ObservableCollection<ResponsablesTelefonosViewModel>();

                            int TempTel = Datos.data.TelefonosPresupuestos.Count;
                            for (int i = 0; i < TempTel; i++)
                            {
                                Telefonos.Add(new ResponsablesTelefonosViewModel()
                                {
                                    IDObjeto = Datos.data.TelefonosPresupuestos[i].IDObjeto,
                                    TipoObjeto = Datos.data.TelefonosPresupuestos[i].TipoObjeto,
                                    IDResponsable = Datos.data.TelefonosPresupuestos[i].IDResponsable,
                                    CodArea = Datos.data.TelefonosPresupuestos[i].CodArea,
                                    Telefono = Datos.data.TelefonosPresupuestos[i].Telefono,
                                    Descripcion = Datos.data.TelefonosPresupuestos[i].Descripcion,
                                    Extension = Datos.data.TelefonosPresupuestos[i].Extension
                                });
                            }
                        }
                    }
                }
                if (Equals(TipoObjeto, "20"))
                {
                    // Type "20" fetches tasks. IdReferencia2 is sent as the plan id, IdReferencia
                    // as the task id, and "0" as the parent task. Unlike the other calls, no
                    // administrator value is sent.
                    string Url = "/wswelretro/wswelretro.asmx/Obtiene_TareasPlanes_App";
                    var Parametros = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_IdPlan", IdReferencia2 ),
                        new KeyValuePair<string, string>("v_l_IdTareaPadre", "0" ),
                        new KeyValuePair<string, string>("v_l_IdTarea", IdReferencia ),
                        new KeyValuePair<string, string>("v_l_IdGrupo", idGrupo ),
                    });

                    ConexionWebService con = new ConexionWebService();
                    var result = await con.ObtieneDatos(Url, Parametros, "Tareas");

                    PlanesTareasRootObject Datos = JsonConvert.DeserializeObject<PlanesTareasRootObject>(result);

                    // A null ResponsablesTareas throws on the next line, which lands in the outer
                    // catch with the retry button.
                    Resp = new ObservableCollection<ResponsablesViewModel>();

                    int Temps = Datos.data.ResponsablesTareas.Count;
                    for (int i = 0; i < Temps; i++)
                    {
                        var colorCorreo = "#FFFFFF";
                        var colorTel = "#FFFFFF";
                        string cumpVisible = "true";
                        string horaVisible = "true";
                        string fechaVisible = "true";
                        string nombreRol = Datos.data.ResponsablesTareas[i].ROL;

                        DateTime inicio = Datos.data.ResponsablesTareas[i].FECHAINICIAL;
                        DateTime final = Datos.data.ResponsablesTareas[i].FECHAFINAL;

                        string fechasComb = string.Format("{0:dd/MM/yyyy}", inicio) + " - " + string.Format("{0:dd/MM/yyyy}", final);

                        if (String.IsNullOrEmpty(Datos.data.ResponsablesTareas[i].CUMPLIMIENTO))
                        {
                            cumpVisible = "false";
                        }
                        if (String.IsNullOrEmpty(Datos.data.ResponsablesTareas[i].UNIDADTIEMPO))
                        {
                            horaVisible = "false";
                        }
                        if (fechasComb.Contains("01/01/0001"))
                        {
                            fechaVisible = "false";
                        }
                        if (string.IsNullOrWhiteSpace(nombreRol))
                        {
                            nombreRol = " ";
                        }

                        // Task rows take their object id from each person's own IDTAREA. The task
                        // name and compliance come from Tareas[0].
                        Resp.Add(new ResponsablesViewModel()
                        {
                            ID_OBJETO = Datos.data.ResponsablesTareas[i].IDTAREA,
                            NOMBRE_OBJETO = Datos.data.Tareas[0].Tarea,
                            OBJETO = "Tarea: ",
                            CUMPLIMIENTO = " [" + Datos.data.Tareas[0].Cumplimiento.ToString() + "%]",
                            TIPO_OBJETO = "20",
                            RES_IDRESPONSABLE = Datos.data.ResponsablesTareas[i].RES_IDRESPONSABLE,
                            RESPONSABLE = Datos.data.ResponsablesTareas[i].RESPONSABLE,
                            ROL = nombreRol,
                            CumpResp = Datos.data.ResponsablesTareas[i].CUMPLIMIENTO,
                            COMENTARIOS = Datos.data.ResponsablesTareas[i].COMENTARIOS,
                            UNIDADTIEMPO = Datos.data.ResponsablesTareas[i].UNIDADTIEMPO,
                            FECHAINICIAL = inicio,
                            FECHAFINAL = final,
                            FechasComb = fechasComb,

                            TELEFONOS = Datos.data.ResponsablesTareas[i].TELEFONOS,
                            CORREOS = Datos.data.ResponsablesTareas[i].CORREOS,
                            colorCorreo = colorCorreo,
                            colorTelefono = colorTel,
                            IconSource = "responsable.png",
                            ColorHexa = "White",
                            CumpVisible = cumpVisible,
                            HoraVisible = horaVisible,
                            FechaVisible = fechaVisible,
                            Imagen = ImageSource.FromFile("responsable.png")

                        });
                    }
                    // A null phone list leaves Telefonos as an earlier load set it.
                    if (Datos.data.TelefonosTareas != null)
                    {
                        Telefonos = new ObservableCollection<ResponsablesTelefonosViewModel>();

                        int TempTel = Datos.data.TelefonosTareas.Count;
                        for (int i = 0; i < TempTel; i++)
                        {
                            Telefonos.Add(new ResponsablesTelefonosViewModel()
                            {
                                IDObjeto = Datos.data.TelefonosTareas[i].IDObjeto,
                                TipoObjeto = Datos.data.TelefonosTareas[i].TipoObjeto,
                                IDResponsable = Datos.data.TelefonosTareas[i].IDResponsable,
                                CodArea = Datos.data.TelefonosTareas[i].CodArea,
                                Telefono = Datos.data.TelefonosTareas[i].Telefono,
                                Descripcion = Datos.data.TelefonosTareas[i].Descripcion,
                                Extension = Datos.data.TelefonosTareas[i].Extension
                            });
                        }
                    }
                }

                // This switches the page from loading to list mode only when at least one person
                // was added.
                if (Resp.Count > 0)
                {
                    // Binding Resp applies the ROL grouping and sorting that OnAppearing
                    // configured on the DataSource.
                    listaResponsables.ItemsSource = Resp;
                    ActIndicador.IsVisible = false;
                    listaResponsables.IsVisible = true;
                    filterText.IsVisible = true;

                    // One service object is reused for every photo request in the loop below.
                    var ConexionImagen = new ConexionWebService();

                    // Photos are requested one after another, each awaited before the next. The
                    // list is already visible while they load, and each row starts with the
                    // default icon.
                    foreach (var responsable in Resp)
                    {
                        try
                        {
                            // The person's id goes in v_l_IdReferencia, together with a relation
                            // of "10" and v_b_RecuperaBinario "true", so the reply carries the
                            // image bytes.
                            var Parametros2 = new FormUrlEncodedContent(new[]
                             {
                                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                                    new KeyValuePair<string, string>("v_l_IdRelacion", "10"),
                                    new KeyValuePair<string, string>("v_l_IdReferencia", responsable.RES_IDRESPONSABLE),
                                    new KeyValuePair<string, string>("v_l_Tipo2", "0"),
                                    new KeyValuePair<string, string>("v_l_Referencia2", "0"),
                                    new KeyValuePair<string, string>("v_l_IDImagen", "0"),
                                    new KeyValuePair<string, string>("v_b_RecuperaBinario", "true"),
                             });

                            string UrlImagen = "/wswelretro/wswelretro.asmx/Obtiene_Imagenes_App";
                            // Any failure here, such as a bad reply or an empty Imagenes list,
                            // goes to the empty catch below, and that person keeps the default
                            // icon.
                            ImagenesModelRootObject DatosImagen = JsonConvert.DeserializeObject<ImagenesModelRootObject>(await ConexionImagen.ObtieneDatos(UrlImagen, Parametros2, "Imágenes"));

                            // Decodes the first image's Base64 text into bytes once.
                            var Base64Stream = Convert.FromBase64String(DatosImagen.data.Imagenes[0].Imagen);
                            // The factory opens a new MemoryStream over the same bytes each time
                            // it is called, so the image can be read again after a stream has been
                            // consumed.
                            responsable.Imagen = ImageSource.FromStream(() => new System.IO.MemoryStream(Base64Stream));
                        }
                        catch (Exception)
                        {

                        }

                    }
                }
                else
                {
                    // Stops the busy indicator and shows the empty-state text. The retry button
                    // stays hidden, because the load itself succeeded.
                    BusyIndicator.IsBusy = false;
                    Mensaje.IsVisible = true;
                    Mensaje.Text = "No hay responsables asociados";
                }
            }
            catch (Exception)
            {
                // Any exception from the requests, deserialization or row building ends here. It
                // shows the error text and the retry button, whose handler calls Conexion again.
                BusyIndicator.IsBusy = false;
                Mensaje.Text = "No fue posible obtener los responsables.";
                Mensaje.IsVisible = true;
                btnReintentar.IsVisible = true;
            }
        }

        /// <summary>
        /// Restores the loading state and runs the load again. Conexion is async void, so this
        /// handler returns at once.
        /// </summary>
        void btnReintentar_Clicked(System.Object sender, System.EventArgs e)
        {
            BusyIndicator.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            this.Conexion();
        }

        /// <summary>
        /// Runs each time the page appears. It resets the controls to a loading state, sets up
        /// grouping and sorting, reads the item's identifiers from the parent tab and starts
        /// Conexion.
        /// </summary>
        protected override async void OnAppearing()
        {
            ActIndicador.IsVisible = true;
            Mensaje.IsVisible = false;
            btnReintentar.IsVisible = false;
            BusyIndicator.IsVisible = true;
            listaResponsables.IsVisible = false;
            filterText.IsVisible = false;

            // The descriptors are cleared first, so each appearance leaves one ROL grouping and
            // one ascending ROL sort rather than adding duplicates.
            this.listaResponsables.DataSource.GroupDescriptors.Clear();
            this.listaResponsables.DataSource.GroupDescriptors.Add(new GroupDescriptor() { PropertyName = "ROL" });
            listaResponsables.DataSource.SortDescriptors.Clear();
            listaResponsables.DataSource.SortDescriptors.Add(new SortDescriptor() { PropertyName = "ROL", Direction = ListSortDirection.Ascending });

            try
            {
                // The cast throws if the page is not hosted directly in a TabsDinamicos, and that
                // case is handled by the catch below.
                TabsDinamicos Tabs = ((TabsDinamicos)Parent);
                TipoObjeto = Tabs.TipoObjeto;
                IdModelo = Tabs.IdModelo;
                IdReferencia = Tabs.IdReferencia;
                IdReferencia2 = Tabs.IdReferencia2;
                idGrupo = Tabs.IdGrupo;
                Administrador = Tabs.Administrador;

                // Conexion handles its own failures. This catch only covers the cast and the
                // identifier reads above.
                this.Conexion();
            }
            catch (Exception)
            {
                // The user gets both a popup and the inline message with the retry button.
                MensajeNotificacion modal = new MensajeNotificacion("E", "Ocurrio un problema al procesar los datos de los Responsables.");
                await Navigation.PushPopupAsync(modal, true);

                BusyIndicator.IsBusy = false;
                Mensaje.Text = "Ocurrió un problema, por favor intente de nuevo.";
                Mensaje.IsVisible = true;
                btnReintentar.IsVisible = true;
            }

            // The base implementation is called only after the load has been started or has
            // failed.
            base.OnAppearing();
        }



    }
}
