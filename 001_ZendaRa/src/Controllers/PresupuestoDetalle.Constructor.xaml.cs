/*
 * Declares the parameterless constructor of the PresupuestoDetalle page, a ContentPage whose XAML
 * is compiled, and which only builds the page's controls from that markup.
 */
using ZendaRa.Android.Model;
using System.Net.Http;
using Syncfusion.XForms.ComboBox;
using Syncfusion.DataSource;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Newtonsoft.Json;
using ZendaRa.Android.Clases;
using ZendaRa.Android.ReportesModel;
using Plugin.Connectivity;
using ZendaRa.Android.Views;
using Syncfusion.SfDataGrid.XForms;
using Plugin.Settings;
using Syncfusion.SfGauge.XForms;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PresupuestoDetalle : ContentPage
    {
        public PresupuestoDetalle()
	    {
		    // Loads the XAML-defined controls, so any code using named page elements must run
		    // after this call.
		    InitializeComponent ();
        }
    }
}
