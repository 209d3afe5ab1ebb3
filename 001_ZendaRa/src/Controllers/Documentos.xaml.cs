/*
 * Shows a searchable list of documents linked to one object and opens the one the user taps. The
 * constructor copies navigation data into the id properties, and every time the page appears
 * Conexion asks the Obtiene_Documentos_App web service for the list without file contents and
 * fills the static docs collection with an icon per extension. A tap checks storage permission,
 * calls the same service again for that single document with its content, decodes the base64
 * payload and either writes it to a folder and launches it (Android) or hands it to an ISave
 * service (iOS). The search bar narrows the list through a filter predicate, and a retry button
 * reruns the load after a failure.
 */
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using ZendaRa.Model;
using ZendaRa.Conexiones;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Plugin.Permissions;
using Xamarin.Essentials;
using ZendaRa.PopUps;
using System.Net.NetworkInformation;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace ZendaRa.Controllers {
    public partial class Documentos : ContentPage {

        /// <summary>
        /// Id of the last tapped document, kept as text so that after a reload Conexion can find
        /// the same row again and scroll to it.
        /// </summary>
        public string idSeleccionado;
        public string IdGrupo;
        public string Administrador;

        SearchBar searchBar;

        /// <summary>
        /// Static, so it is shared by every instance of this page; each Conexion call replaces it
        /// with a new collection before filling it.
        /// </summary>
        public static ObservableCollection<DocumentosModel> docs { get; set; }

        public string TipoObjeto { get; set; } // guarda el tipo de objeto para las busquedas y referencias
        public string TipoObjeto2 { get; set; }
        public string IdReferencia { get; set; }
        public string IdReferencia2 { get; set; }
        public string IdModelo { get; set; }
        public string IdModeloSeleccionado { get; set; }

        void searchBar_TextChanged(object sender, TextChangedEventArgs e)//Metodo para filtrar el SFListView
        {
            // The sender is stored so that FilterName can read the current text each time the data
            // source re-evaluates the filter.
            searchBar = sender as SearchBar;
            if (listaDocumentos.DataSource != null)
            {

                // Setting the predicate and then calling RefreshFilter makes the list show again
                // only the items for which FilterName returns true; nothing happens before the
                // list has a data source.
                listaDocumentos.DataSource.Filter = FilterName;
                listaDocumentos.DataSource.RefreshFilter();

            }
        }

        private bool FilterName(object obj)//manejo del filtro para la busqueda en el SFListView
        {
            // With no search bar or null text every item stays visible; an empty string also keeps
            // every item, because any name contains it.
            if (searchBar == null || searchBar.Text == null)
                return true;

            // Case-insensitive substring match on the name, for example the text "act" keeps "Acta
            // de entrega".
            if ((obj as DocumentosModel).NOMBRE.ToLower().Contains(searchBar.Text.ToLower()))
                return true;

            return false;
        }

        async void listaDocumentos_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            /** Obtenemos el item del SFListView para enviar los datos: **/
            DocumentosModel item = e.ItemData as DocumentosModel;
            // Stored before the permission check, so the row stays selected when the page reloads
            // after returning from the viewer.
            idSeleccionado = item.DOC_IDDOCUMENTO.ToString();
            try
            {
                //Almacenamiento permisos
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();//Gets the current status
                // On Denied the user gets a warning popup, then the system request is shown and
                // the method returns either way, so the document only opens on a later tap once
                // the status is Granted.
                if (status == PermissionStatus.Denied)//Request the status if the permission is denied
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        //Si le damos denegar al permiso vuelve a aparecer un pop-up para aceptar el permiso
                        MensajeNotificacion Noti = new MensajeNotificacion("W", "Necesita permiso para acceder al almacenamiento y desplegar el documento");
                        await Navigation.PushPopupAsync(Noti);
                    }
                    else
                    {
                        //Aparece el cuadro de dialogo, si le damos "Permitir" nos redirige al status "Granted", 
                        //pero si le damos "Denegar" va hacer que aparezcan los pop-ups para que le den permisos al almacenamiento
                        MensajeNotificacion Noti2 = new MensajeNotificacion("W", "Necesita permiso para acceder al almacenamiento y desplegar el documento");
                        await Navigation.PushPopupAsync(Noti2);
                    }

                    try
                    {
                        status = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                else if (status == PermissionStatus.Granted)
                {
                    /**Mostramos un PopUp de "Obteniendo los datos del documento seleccionado" y comenzamos a realizar la conexion:**/
                    MensajeNotificacion Noti = new MensajeNotificacion("S", "Obteniendo los datos del documento seleccionado.");
                    await Navigation.PushPopupAsync(Noti);

                    // Same endpoint as the list load, but this request names one document id and
                    // sends v_l_RecuperaArchivo as "1" so that the reply carries the file content
                    // in BIN_ARCHIVO.
                    var conexionDocumento = "/wswelretro/wswelretro.asmx/Obtiene_Documentos_App";
                    var parametrosDoc = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                        new KeyValuePair<string, string>("v_l_TipoRelacion", TipoObjeto),
                        new KeyValuePair<string, string>("v_l_IdObjeto", IdReferencia),
                        new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia2),
                        new KeyValuePair<string, string>("v_l_Tipo2", "0"),
                        new KeyValuePair<string, string>("v_l_Referencia2", "0"),
                        new KeyValuePair<string, string>("v_l_IdDocumento", item.DOC_IDDOCUMENTO.ToString() ),
                        new KeyValuePair<string, string>("v_l_RecuperaArchivo", "1")
                    });
                    ConexionWebService conexiondoc = new ConexionWebService();
                    string respuestadoc = await conexiondoc.ObtieneDatos(conexionDocumento, parametrosDoc, "Documentos");
                    DocumentosRootObject ConjuntoDoc = JsonConvert.DeserializeObject<DocumentosRootObject>(respuestadoc);

                    //hacemos un array de byte[] donde pasamos el "bin_archivo" y recibimos un base64 del documento en los bytes
                    byte[] toBytes = Base64DecodeString(ConjuntoDoc.data.Documentos[0].BIN_ARCHIVO);
                    MemoryStream ms = new MemoryStream(toBytes);
                    // The extension comes from the stored path and the file name from NOMBRE, so
                    // RUTA "docs/acta.pdf" with NOMBRE "Acta " gives ".pdf", "Acta" and
                    // "Acta.pdf"; GetFileName drops any folder part contained in the name.
                    string extension = Path.GetExtension(ConjuntoDoc.data.Documentos[0].RUTA.TrimEnd());
                    string archivo = ConjuntoDoc.data.Documentos[0].NOMBRE.TrimEnd();
                    string nombreArchivo = Path.GetFileName(archivo + extension);

                    // Closes the "Obteniendo los datos" popup before the viewer opens; if an
                    // exception is thrown earlier, that popup stays and the error popup is pushed
                    // on top of it.
                    if (PopupNavigation.Instance.PopupStack.Count != 0) { await Navigation.PopPopupAsync(); }

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        //guardamos el documento en la carpeta de documentos relacionados y lo abrimos:
                        string direc = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Documentos Relacionados");
                        Directory.CreateDirectory(direc);
                        // The trailing separator matters: with the folder "/x/Documentos
                        // Relacionados/" a name that resolves to a sibling such as "/x/Documentos
                        // RelacionadosB/a.pdf" fails the prefix test below.
                        string direcCompleto = Path.GetFullPath(direc).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        string cargarArchivo = Path.GetFullPath(Path.Combine(direc, nombreArchivo));
                        // A name holding ".." or a rooted path could resolve outside the folder;
                        // such a path throws, and the outer catch turns it into the generic error
                        // popup.
                        if (!cargarArchivo.StartsWith(direcCompleto, StringComparison.Ordinal))
                        {
                            throw new UnauthorizedAccessException();
                        }

                        // FileMode.Create overwrites a file that already has the same name, so
                        // opening a document twice reuses one file.
                        using (var stream = new FileStream(cargarArchivo, FileMode.Create, System.IO.FileAccess.Write))
                        {
                            // WriteTo copies the whole underlying buffer regardless of the stream
                            // position.
                            ms.WriteTo(stream);
                        }
                        var CargarDoc = new OpenFileRequest
                        {
                            File = new ReadOnlyFile(cargarArchivo)
                        };
                        // The system launcher chooses the app that shows the file; this page
                        // reloads when it appears again after the launcher returns.
                        await Launcher.OpenAsync(CargarDoc);
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS the save and preview are done by the platform ISave
                        // implementation; the stream passed is positioned at its start.
                        await DependencyService.Get<ISave>().SaveAndView(nombreArchivo, extension, ms);
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    MensajeNotificacion Noti = new MensajeNotificacion("W", "No se sabe el estado de los permisos de almacenamiento");
                    await Navigation.PushPopupAsync(Noti);
                }

            }
            catch (Exception)
            {
                MensajeNotificacion Noti = new MensajeNotificacion("E", "Ocurrio un problema desconocido.");
                await Navigation.PushPopupAsync(Noti);

            }
        }

        /// <summary>
        /// Decodes the full string; null input or invalid base64 throws and the exception
        /// propagates to the caller.
        /// </summary>
        public static byte[] Base64DecodeString(string inputStr)
        {
            var array = Convert.FromBase64CharArray(inputStr.ToCharArray(), 0, inputStr.Length);

            return array;
        }

        async void Conexion()
        {
            try
            {
                // A new collection on every call, so repeated loads never duplicate rows.
                docs = new ObservableCollection<DocumentosModel>();

                var conexion = "/wswelretro/wswelretro.asmx/Obtiene_Documentos_App";

                // List request: document id "0" and v_l_RecuperaArchivo "0" ask for every document
                // of the object, without content, unlike the request made on tap.
                var parametros = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_TipoRelacion", TipoObjeto),
                    new KeyValuePair<string, string>("v_l_IdObjeto", IdReferencia),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia2),
                    new KeyValuePair<string, string>("v_l_Tipo2", "0"),
                    new KeyValuePair<string, string>("v_l_Referencia2", "0"),
                    new KeyValuePair<string, string>("v_l_IdDocumento", "0"),
                    new KeyValuePair<string, string>("v_l_RecuperaArchivo", "0")
                });
                ConexionWebService conexion1 = new ConexionWebService();
                string respuesta = await conexion1.ObtieneDatos(conexion, parametros, "Documentos");
                DocumentosRootObject Conjunto = JsonConvert.DeserializeObject<DocumentosRootObject>(respuesta);

                for (int i = 0; i < Conjunto.data.Documentos.Count; i++)
                {
                    // The extension is upper-cased so that it can be compared with the uppercase
                    // tables below, for example "acta.Pdf " gives ".PDF".
                    var str = Path.GetExtension(Conjunto.data.Documentos[i].RUTA.TrimEnd().ToUpper()); //extraemos el tipo de archivo con el metodo "GetExtension", al final de "Ruta" se le agrega ".TrimEnd" para remover los caracteres de escape que pueda tener el string
                    string icono = "documentos.png";

                    var audio = new string[6] { ".M4A", ".FLAC", ".MP3", ".WAV", ".WMA", ".AAC" };
                    var imagen = new string[8] { ".TIF", ".TIFF", ".BMP", ".JPG", ".JPEG", ".GIF", ".PNG", ".EPS" };
                    var powerpoint = new string[5] { ".PPTX", ".PPTM", ".PPT", ".PPSX", ".PPSM" };
                    var excel = new string[5] { ".XLSX", ".XLSM", ".XLSB", ".XLS", ".XLM" };
                    var word = new string[2] { ".DOC", ".DOCX" };

                    // Each table is searched in turn and the first match picks the icon; ".PDF"
                    // and ".RTF" are tested by substring afterwards, and anything else, such as
                    // ".TXT" or an empty extension, keeps documentos.png.
                    int a = Array.IndexOf(audio, str);
                    int im = Array.IndexOf(imagen, str);
                    int pp = Array.IndexOf(powerpoint, str);
                    int xl = Array.IndexOf(excel, str);
                    int wr = Array.IndexOf(word, str);

                    if (a > -1)
                    {
                        icono = "audio.png";
                    }
                    else if (im > -1)
                    {
                        icono = "galeria.png";
                    }
                    else if (pp > -1)
                    {
                        icono = "powerpoint_icon.png";
                    }
                    else if (xl > -1)
                    {
                        icono = "excel_icon.png";
                    }
                    else if (wr > -1)
                    {
                        icono = "word_icon.png";
                    }
                    else if (str.Contains(".PDF"))
                    {
                        icono = "pdf.png";
                    }
                    else if (str.Contains(".RTF"))
                    {
                        icono = "rtf.png";
                    }

                    // Copies each field of the reply item into a new model and adds the icon and a
                    // white row colour.
                    docs.Add(new DocumentosModel()
                    {
                        DOC_IDDOCUMENTO = Conjunto.data.Documentos[i].DOC_IDDOCUMENTO,
                        RUTA = Conjunto.data.Documentos[i].RUTA,
                        NOMBRE = Conjunto.data.Documentos[i].NOMBRE,
                        DOC_GUARDADO = Conjunto.data.Documentos[i].DOC_GUARDADO,
                        DOC_VERSION = Conjunto.data.Documentos[i].DOC_VERSION,
                        GUARDADO = Conjunto.data.Documentos[i].GUARDADO,
                        DOC_IDREFERENCIA = Conjunto.data.Documentos[i].DOC_IDREFERENCIA,
                        BIN_ARCHIVO = Conjunto.data.Documentos[i].BIN_ARCHIVO,
                        IconSource = icono,
                        ColorHexa = "White",
                    });
                }
                // ItemsSource is assigned only when at least one document came back; otherwise the
                // list keeps its previous source.
                if (docs.Count > 0)
                {
                    listaDocumentos.ItemsSource = docs;
                    // Re-selects the document tapped before the reload, if any; the index is taken
                    // from DisplayItems, so it reflects the current filter and order.
                    if (!string.IsNullOrEmpty(idSeleccionado))
                    {
                        foreach (var datos in docs)
                        {
                            if (Equals(datos.DOC_IDDOCUMENTO.ToString(), idSeleccionado))
                            {
                                int index = listaDocumentos.DataSource.DisplayItems.IndexOf(datos);
                                listaDocumentos.CurrentItem = datos;
                                listaDocumentos.LayoutManager.ScrollToRowIndex(index, true);
                            }
                        }
                    }
                    // The search bar and controls stay hidden until a non-empty list has loaded.
                    ActIndicador.IsVisible = false;
                    filterText.IsVisible = true;//Visibilidad del SearchBar
                    controles.IsVisible = true;
                }
                else
                {
                    // An empty reply is not an error, so only the message is shown and no retry
                    // button appears.
                    BusyIndicator.IsBusy = false;
                    Mensaje.Text = "No hay documentos asociados";
                    Mensaje.IsVisible = true;
                }
            }
            catch (Exception) //marca cualquier error que haya surgido con respecto a la conexion 
            {
                // Any failure of the request, deserialization or list setup lands here and offers
                // the retry button, which restores the indicators and calls Conexion again.
                Mensaje.Text = "No fue posible obtener los documentos";
                BusyIndicator.IsBusy = false;
                Mensaje.IsVisible = true;
                sfReintentar.IsVisible = true;
            }
        }

        /// <summary>
        /// Abre la seleccion de archivos para asociar uno a la entidad ver/editar
        /// ESTE BOTON ESTA DESHABILITADO
        /// </summary>
        async void Editar_Clicked(object sender, System.EventArgs e)
        {

            //Seleccionamos el documento
            var result = await FilePicker.PickAsync(new PickOptions
            {
                PickerTitle = "Seleccione un archivo"
            });

            //En caso de que no de error o este nulo, procedera a almacenar los datos en las variables
            if (result != null)
            {
                // Only shows a notification after a file is picked; the stream is not read here.
                var stream = await result.OpenReadAsync();
                MensajeNotificacion Noti = new MensajeNotificacion("N", "Obteniendo los datos ");
                await Navigation.PushPopupAsync(Noti);
            }
        }
        void sfReintentar_Clicked(object sender, System.EventArgs e)
        {
            ActIndicador.IsVisible = true;
            BusyIndicator.IsVisible = true;

            BusyIndicator.IsBusy = true;
            sfReintentar.IsVisible = false;
            Mensaje.IsVisible = false;

            Conexion();
        }
        async void btnModelos_Clicked(object sender, EventArgs e)
        {
            // Passes the current and the selected model ids with "docs" to the model picker popup.
            ObjetosModelo objetosModelo = new ObjetosModelo(IdModelo, IdModeloSeleccionado, "docs", Administrador);//pasamos los datos a la ventana Modelos
            await Navigation.PushPopupAsync(objetosModelo);
        }

        /// <summary>
        /// Conexion is async void and is not awaited, so base.OnAppearing runs while the request is
        /// still pending; the load repeats on every appearance, including the return from a pushed
        /// page or the document viewer.
        /// </summary>
        protected async override void OnAppearing()
        {
            
            //Estamos usando este metodo "Conexion()" para refrescar el SFListView, ya que si le damos al boton de atras,
            //Este realiza una accion y al cambiar los datos de la lista se refrescan
             Conexion();

            base.OnAppearing();
        }

        /// <summary>
        /// Fills the ids that both web service requests send, then sets the initial loading state;
        /// the first load itself happens in OnAppearing.
        /// </summary>
        public Documentos(InfoNavegacion info)
        {
            InitializeComponent();

            TipoObjeto = info.TipoObjeto;
            IdReferencia = info.IdReferencia;
            IdReferencia2 = info.IdReferencia2;
            TipoObjeto2 = info.TipoRelacion2;

            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;

            IdGrupo = info.IdGrupo;
            Administrador = info.Administrador;

            ActIndicador.IsVisible = true;
            filterText.IsVisible = false;//Visibilidad del SearchBar
            controles.IsVisible = false;

            BusyIndicator.Title = "Cargando...";
            // For type "20" the two reference ids trade places, so v_l_IdObjeto receives
            // info.IdReferencia2 and v_l_IdReferencia receives info.IdReferencia.
            if (TipoObjeto == "20")
            {
                IdReferencia = info.IdReferencia2;
                IdReferencia2 = info.IdReferencia;
            }
            // The models button is added to the secondary toolbar only when the navigation data
            // asks for it.
            if (info.AgregarBtnModelos)
            {
                var toolbarItem2 = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("modelos_btn.png"),
                    Order = ToolbarItemOrder.Secondary
                };


                ToolbarItems.Add(toolbarItem2);
                toolbarItem2.Clicked += btnModelos_Clicked;
            }
        }
    }
}
