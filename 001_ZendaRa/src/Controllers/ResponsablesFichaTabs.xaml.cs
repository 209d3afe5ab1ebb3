/*
 * A tabbed page whose identifiers come from an InfoNavegacion passed to its constructor and are
 * copied into public properties. Other code can switch the visible tab through the cambiar methods
 * and set badge counts on the page's viewModel. The toolbar handler opens the ObjetosModelo popup
 * with the stored model identifiers.
 */
using System;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaTabs : TabbedPage
    {
        public string IdModelo { get; set; }
        public string IdModeloSeleccionado { get; set; }
        public string UsuarioFicha { get; set; }
        public string IdResponsable { get; set; }
        public string TipoObjeto { get; set; }
        public string Administrador { get; set; }
        public string IdGrupo { get; set; }
        public string IdUsuario { get; set; }

        #region Metodos Toolbar Items

        /// <summary>
        /// Because this handler is async void, the sender cannot observe an exception from pushing
        /// the popup.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            var objetosModelo = new ObjetosModelo(IdModelo, IdModeloSeleccionado, "resp", Administrador);
            await Navigation.PushPopupAsync(objetosModelo, true);
        }

        #endregion Metodos Toolbar Items

        // cambiar de tab
        public void cambiarIndicadores()
        {
            // These methods use the indicadores, competencias and actividades pages that
            // InitializeComponent creates.
            this.CurrentPage = this.indicadores;
        }

        public void cambiarCompetencias()
        {
            this.CurrentPage = this.competencias;
        }

        public void cambiarActividades()
        {
            this.CurrentPage = this.actividades;
        }

        // Actuaizar Los Badges
        public void ActualizarBadges(string TipoObjeto, int Valor)
        {
            // The parameter hides the TipoObjeto property. Keys other than Act, Tareas and Ind
            // change nothing.
            switch (TipoObjeto)
            {
                case "Act":
                    viewModel.CountValueAct = Valor;
                    break;
                case "Tareas":
                    viewModel.CountValueTareas = Valor;
                    break;
                case "Ind":
                    viewModel.CountValueIndicadores = Valor;
                    break;
            };
        }

        // Constructor
        public ResponsablesFichaTabs(InfoNavegacion info)
        {
            InitializeComponent();

            // TipoObjeto is not copied here, so it stays null until something else sets it.
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            UsuarioFicha = info.UsuarioFicha;
            IdResponsable = info.IdResponsable;
            Administrador = info.Administrador;
            IdGrupo = info.IdGrupo;
            IdUsuario = info.IdUsuario;
        }
    }
}
