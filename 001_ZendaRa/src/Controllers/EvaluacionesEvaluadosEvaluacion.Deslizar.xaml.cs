/*
 * Builds, in code, a data template whose content is a full-width panel coloured from the
 * "EncabezadoLista" resource with a 35×35 white info icon centred on it. Each icon subscribes
 * Info_BindingContextChanged, so per-item handling happens when an item is bound to it.
 */
using IconApp;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator;
using Label = Xamarin.Forms.Label;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesEvaluadosEvaluacion : ContentPage
    {

        private DataTemplate CrearPlantillaInformacion()
        {
            // The factory lambda runs once per realized item, so every item gets its own grid,
            // icon and event subscription rather than shared instances.
            return new DataTemplate(() =>
            {
                var plantilla = new Grid();
                plantilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var fondo = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // A dynamic resource keeps following the key, so the background updates if
                // "EncabezadoLista" is replaced at runtime.
                fondo.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
                Grid.SetColumn(fondo, 0);

                // Centring the inner grid keeps the icon in the middle however large the filled
                // background becomes.
                var contenedor = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var info = new IconView
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetColumn(info, 0);
                Grid.SetRow(info, 0);
                info.SetValue(IconView.ForegroundProperty, Color.White);
                info.SetValue(IconView.SourceProperty, "info.png");
                // Fires whenever the icon's binding context is set or changes, which is when an
                // item is bound to this template instance.
                info.BindingContextChanged += Info_BindingContextChanged;

                contenedor.Children.Add(info);
                fondo.Children.Add(contenedor);
                plantilla.Children.Add(fondo);
                return plantilla;
            });
        }
    }
}
