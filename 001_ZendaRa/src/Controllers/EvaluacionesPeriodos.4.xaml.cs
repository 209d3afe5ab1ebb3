using Syncfusion.SfListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesPeriodos : ContentPage
    {

        private DataTemplate CrearPlantillaEncabezadoGrupo()
        {
            // The factory runs once per group header, so each header gets its own Grid and Label.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Dynamic resources follow later changes to "EncabezadoLista" and
                // "EncabezadoGrupoLista", such as a theme swap, without rebuilding the list.
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");

                var etiqueta = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(3, 5, 3, 5)
                };
                etiqueta.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                // Binds to the group's Key, which is the group name shown in the header.
                etiqueta.SetBinding(Label.TextProperty, "Key");

                grid.Children.Add(etiqueta);
                return new ViewCell { View = grid };
            });
        }
    }
}
