/*
 * Builds the page's visual tree from its XAML markup at runtime, then binds each named element
 * (layouts, gauge, labels, combo box, search bar, list view, busy indicator) to a field of this
 * partial class so the page's other code can use them.
 */
using Syncfusion.SfGauge.XForms;
using Syncfusion.XForms.BusyIndicator;
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisActividades : ContentPage
    {
        private void __InitComponentRuntime()
        {
            // This must run first, because the named elements exist in the page's name scope only
            // after the markup is loaded; every lookup below depends on it.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::ZendaRa.Controllers.ResponsablesFichaMisActividades));
            // Each string must match an x:Name in the markup, and the type argument must fit that
            // element's type.
            controles = this.FindByName<global::Xamarin.Forms.StackLayout>("controles");
            lineargauge = this.FindByName<global::Syncfusion.SfGauge.XForms.SfLinearGauge>("lineargauge");
            BarPointer = this.FindByName<global::Syncfusion.SfGauge.XForms.BarPointer>("BarPointer");
            Cumplimiento = this.FindByName<global::Xamarin.Forms.Label>("Cumplimiento");
            objeto = this.FindByName<global::Xamarin.Forms.Label>("objeto");
            comboBox = this.FindByName<global::Syncfusion.XForms.ComboBox.SfComboBox>("comboBox");
            filterText = this.FindByName<global::Xamarin.Forms.SearchBar>("filterText");
            listaActividades = this.FindByName<global::Syncfusion.ListView.XForms.SfListView>("listaActividades");
            ActIndicador = this.FindByName<global::Xamarin.Forms.StackLayout>("ActIndicador");
            Mensaje = this.FindByName<global::Xamarin.Forms.Label>("Mensaje");
            BusyIndicator = this.FindByName<global::Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator>("BusyIndicator");
        }
    }
}
