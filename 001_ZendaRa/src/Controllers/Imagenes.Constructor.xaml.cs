/*
 * Prepares the image gallery page by copying the navigation data and permissions from an
 * InfoNavegacion into the page's fields, choosing which identifiers serve as the primary and
 * secondary reference by object type. It then sets up a Syncfusion list view as a grid of images,
 * grouped and sorted by TimeFecha with the newest first, and marks data as not yet loaded. Tap
 * gestures for deleting and sharing images are wired up. Finally, stored preferences set the photo
 * quality and PhotoSize.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sync = ZendaRa.Controllers;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using ZendaRa.ViewModel;
using System.Linq.Expressions;
using Syncfusion.DataSource.Extensions;
using System.Windows.Input;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Extensions;
using Plugin.Media.Abstractions;
using Plugin.Media;
using FFImageLoading.Forms;
using static Xamarin.Forms.ImageSource;
using System.Net.Http.Headers;
using IconApp;


namespace ZendaRa.Controllers
{
    public partial class Imagenes : ContentPage
    {
        public Imagenes(InfoNavegacion info)
        {
            InitializeComponent();

            
            TipoObjeto = info.TipoObjeto;
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            IdReferencia2 = info.IdReferencia2;
            Propuesto = info.Propuesto;
            PermiteBorrar = info.PermiteBorrar;
            PermiteConsultar = info.PermiteConsultar;
            PermiteCrear = info.PermiteCrear;
            PermiteEditar = info.PermiteEditar;
            // For object type "186" the activity id takes the place of the reference id.
            if (TipoObjeto == "186")
            {
                IdReferencia = info.IdActividad;
            }
            else
            {
                IdReferencia = info.IdReferencia;
            }
            // Runs after the branch above, so for type "5" the two ids end up swapped: with
            // IdReferencia 10 and IdReferencia2 20 in info, the fields become 20 and 10.
            if (TipoObjeto == "5")
            {
                IdReferencia = info.IdReferencia2;
                IdReferencia2 = info.IdReferencia;
            }
            TipoRelacion2 = info.TipoRelacion2;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            datosCargados = false;

            // The models button is only created when the caller asks for it, so its handler is
            // attached only in that case.
            if (info.AgregarBtnModelos)
            {
                var modelosBtn = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("modelos_btn.png"),
                    Order = ToolbarItemOrder.Primary,
                };
                this.ToolbarItems.Add(modelosBtn);
                modelosBtn.Clicked += new EventHandler(btnModelos_Clicked);
            }

            viewModel = new ListViewGridLayoutViewModel();
            imagenes = new ObservableCollection<ImagenesViewModel>();
            // The list is bound once to this ObservableCollection, so items added to or removed
            // from it later appear without reassigning ItemsSource.
            listaImagenes.ItemsSource = imagenes;
            
           
            listaImagenes.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            // Clearing first keeps descriptors from accumulating if any are already set, leaving
            // exactly one grouping and one sort on TimeFecha.
            listaImagenes.DataSource.GroupDescriptors.Clear();
            listaImagenes.DataSource.GroupDescriptors.Add(new GroupDescriptor()
            {
                PropertyName = "TimeFecha"
            });

            listaImagenes.DataSource.SortDescriptors.Clear();
            listaImagenes.DataSource.SortDescriptors.Add(new SortDescriptor()
            {
                PropertyName = "TimeFecha",
                Direction = Syncfusion.DataSource.ListSortDirection.Descending
            });



            gridLayout = new GridLayout();
            // Android and iOS get 2 columns on phones and 4 otherwise. UWP gets 4 columns with
            // 230-unit items on desktop or tablet, and 2 columns with 140-unit items otherwise.
            // Other platforms keep the GridLayout default span.
            if (Device.RuntimePlatform == "Android" || Device.RuntimePlatform == "iOS")
            {
                gridLayout.SpanCount = Device.Idiom == TargetIdiom.Phone ? 2 : 4;
            }
            else if (Device.RuntimePlatform == "UWP")
            {
                gridLayout.SpanCount = Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.Tablet ? 4 : 2;
                listaImagenes.ItemSize = Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.Tablet ? 230 : 140;
            }
            listaImagenes.LayoutManager = gridLayout;
           

            // The header reads its bindings from the same view model instance created above.
            headerGrid.BindingContext = viewModel;
            listaImagenes.SelectionChanged += ListView_SelectionChanged;

            imagenBorrarTapped = new TapGestureRecognizer()
            {
                Command = new Command(ImagenBorrarTapped)
            };
            deleteImage.GestureRecognizers.Add(imagenBorrarTapped);
            
            imagenCompartirTapped = new TapGestureRecognizer()
            {
                Command = new Command(ImagenCompartirTapped)
            };
            shareImage.GestureRecognizers.Add(imagenCompartirTapped);

            // With no stored value, quality defaults to 100.
            CalidadFoto = Preferences.Get("CalidadImagen", 100d);
            // The parameters page stores the index of its size list; with nothing stored it shows
            // index 1, "Mediana".
            var TamannoFoto = new[] { "Pequeña", "Mediana", "Grande" }[Preferences.Get("TamanoImagen", 1)];

            // Each of the three size names maps to one PhotoSize value, which sets the size of
            // captured photos.
            if (TamannoFoto == "Grande")
            {
                Size = PhotoSize.Large;
            }
            if (TamannoFoto == "Mediana")
            {
                Size = PhotoSize.Medium;
            }
            if (TamannoFoto == "Pequeña")
            {
                Size = PhotoSize.Small;
            }

        }
    }
}
