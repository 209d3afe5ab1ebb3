/*
 * Builds a reusable template for header cells on the Imagenes page. Each cell is a ViewCell
 * wrapping a Grid with one Label whose text is bound to the item's Key property.
 */
using ZendaRa.Helpers;
using IconApp;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Imagenes : ContentPage
    {
        private DataTemplate CrearPlantillaEncabezadoGrupo()
        {
            // The factory lambda runs for each created cell, so every header gets its own Grid and
            // Label instead of sharing views.
            return new DataTemplate(() =>
            {
                var contenedor = new Grid();
                // SetDynamicResource keeps the colour in step with later resource dictionary
                // changes, unlike a one-time lookup.
                contenedor.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");

                var etiqueta = new Label();
                etiqueta.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                etiqueta.SetBinding(Label.TextProperty, "Key");
                etiqueta.HorizontalTextAlignment = TextAlignment.Start;
                etiqueta.VerticalTextAlignment = TextAlignment.Center;
                // A 20-unit left margin indents the text from the cell edge.
                etiqueta.Margin = new Thickness(20, 0, 0, 0);

                contenedor.Children.Add(etiqueta);

                return new ViewCell { View = contenedor };
            });
        }
    }
}
