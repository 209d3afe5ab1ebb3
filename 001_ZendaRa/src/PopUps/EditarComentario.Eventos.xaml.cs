/*
 * Shows a comment in a popup that can be read-only or editable. The constructor uses one flag to
 * show or hide both buttons and to enable the editor, and picks the editor's keyboard from a type
 * code. The close, cancel and accept handlers each pop every popup off the popup navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarComentario : PopupPage
    {
        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();


        }

		async void CloseAllPopup()
		{
			await PopupNavigation.Instance.PopAllAsync();

		}


		void btnCancelar_Clicked(System.Object sender, System.EventArgs e)
		{
			CloseAllPopup();
		}

		void btnAceptar_Clicked(System.Object sender, System.EventArgs e)
		{
			CloseAllPopup();
           
		}

        public EditarComentario(bool editable, string tipoDato)
        {
            InitializeComponent();

            btnAceptar.IsVisible = editable;
            btnCancelar.IsVisible = editable;
            entText.IsEnabled = editable;

            // Type codes other than "0" and "5" leave the editor's keyboard unchanged.
            if (object.Equals(tipoDato, "0"))
            {
                entText.Keyboard = Keyboard.Text;
            }else if (object.Equals(tipoDato, "5"))
            {
                entText.Keyboard = Keyboard.Url; //web/url
            }
        }
    }
}
