/*
 * Shows a popup listing the options for a given menu type and reports the user's choice through
 * MessagingCenter. Tapping an item stores its Id and then closes the popup. Closing removes the
 * page and then broadcasts the stored value under "SeleccionMenu".
 */
using System;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpcionesImagenes
    {
        public SfListView Lista => lista_Opciones;
        private string ValorSeleccionado;

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        public async void CloseAllPopup()
        {
            try
            {
                await Navigation.RemovePopupPageAsync(this);
                // This runs only after the popup is removed. If the close button was used before
                // any item was tapped, the value sent is null.
                MessagingCenter.Send(this, "SeleccionMenu", ValorSeleccionado);
            }
            catch (Exception)
            {
            }
        }

        public void listaOpciones_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var item = e.ItemData as PopUpItems;
            // The Id must be stored before closing so that the broadcast carries it.
            ValorSeleccionado = item.Id;
            CloseAllPopup();
        }


        public OpcionesImagenes(string TipoMenu)
        {
            InitializeComponent();
            var viewModel = new MenuImagenesViewModel(TipoMenu);
            lista_Opciones.ItemsSource = viewModel.Items;
        }
    }
}
