/*
 * A tabbed page copies navigation values from an InfoNavegacion object into its own properties
 * and, when that object asks for it, adds a toolbar button. Pressing the button opens a popup
 * built from the stored model, selected model, object type and administrator values.
 */
using ZendaRa.Controllers;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ObjetosRelacionadosTabs : TabbedPage
    {
        /// <summary>
        /// Filled in by the constructor from the InfoNavegacion passed in, but the public setters
        /// let other code change them later.
        /// </summary>
        public string TipoObjeto { get; set; }
        public string IdReferencia { get; set; }
        public string IdReferencia2 { get; set; }
        public string IdRegistro { get; set; }
        public string IdModelo { get; set; }
        public string IdModeloSeleccionado { get; set; }
        public string IdGrupo { get; set; }
        public string Administrador { get; set; }
        public string IdResponsable { get; set; }

        /// <summary>
        /// The properties are read when the button is clicked, so any later changes reach the
        /// popup, and each click creates a new popup.
        /// </summary>
        async void btnModelos_Clicked(System.Object sender, System.EventArgs e)
        {
            var ObjetosModelo = new PopUps.ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto, Administrador );
            await Navigation.PushPopupAsync(ObjetosModelo);
        }

        public ObjetosRelacionadosTabs(ViewModel.InfoNavegacion info)
        {
            // Runs first so that the page's XAML-defined content exists before the constructor
            // adds to ToolbarItems.
            InitializeComponent();
            TipoObjeto = info.TipoObjeto;
            IdReferencia = info.IdReferencia;
            IdReferencia2 = info.IdReferencia2;
            IdRegistro = info.IdRegistro;
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdResponsable = info.IdResponsable;

            // The button and its handler are added only when the flag is exactly true.
            if(info.AgregarBtnModelos == true)
            {
                ToolbarItem btnModelos = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromFile("modelos_btn.png"),
                    Order = ToolbarItemOrder.Primary
                };
                ToolbarItems.Add(btnModelos);
                btnModelos.Clicked += btnModelos_Clicked;
            }

        }
    }
}
