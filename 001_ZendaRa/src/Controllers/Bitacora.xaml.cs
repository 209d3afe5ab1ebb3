/*
 * Xamarin.Forms page whose controls are declared in XAML that is compiled ahead of time.
 */
using Syncfusion.XForms.Buttons;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Bitacora : ContentPage
    {
        public Bitacora()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }

        private void btnCompartir_Clicked(object sender, EventArgs e)
        {

        }
    }
}
