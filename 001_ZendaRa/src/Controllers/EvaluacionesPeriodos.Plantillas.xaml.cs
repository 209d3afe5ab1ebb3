/*
 * Builds in code the two templates for a grouped period list: a group header that shows each
 * group's Key on a themed band, and a row with an icon beside four formatted labels. Colours and
 * styles come from dynamic resources, so the views follow changes to those resources after they
 * are built.
 */
using IconApp;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesPeriodos : ContentPage
    {

        private DataTemplate CrearPlantillaEncabezadoGrupo()
        {
            // The factory lambda runs for each header the list creates, so every group gets its
            // own grid and label instead of sharing one view.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");

                var etiqueta = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(3, 5, 3, 5)
                };
                etiqueta.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                // "Key" is the grouping object's key, so the header text is whatever the list
                // grouped by.
                etiqueta.SetBinding(Label.TextProperty, "Key");

                grid.Children.Add(etiqueta);
                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Unlike the header template, this builds one view tree per call and returns it.
        /// </summary>
        private object CargarPlantillaElemento()
        {
            // The period row that EvaluacionesPeriodos.xaml held: icon, month, dates and state.
            var grid = new Grid { Margin = new Thickness(0, 5, 0, 5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var fondo = new BoxView();
            fondo.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
            var icono = new IconView();
            icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
            icono.SetBinding(IconView.SourceProperty, "IconSource");
            var contenedor = new StackLayout { HorizontalOptions = LayoutOptions.Start, Children = { new Grid { Children = { fondo, icono } } } };
            // Spanning two rows keeps the icon level with the month and start date, leaving column
            // 0 empty for the last two rows.
            Grid.SetRowSpan(contenedor, 2);
            grid.Children.Add(contenedor);
            // campos and formatos are parallel: index i pairs a binding path with its format, and
            // the loop bound of 4 must match both lengths.
            string[] campos = { "G087_IDPERIODO", "G087_FECHAINICIO", "G087_FECHAFIN", "ESTADO" };
            string[] formatos = { "Mes: {0}", "Fecha inicial: {0:dd/MM/yyyy}", "Fecha final: {0:dd/MM/yyyy}", "Estado: {0}" };
            for (int i = 0; i < 4; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Only the month row wraps.
                var etiqueta = new Label { LineBreakMode = i == 0 ? LineBreakMode.WordWrap : LineBreakMode.NoWrap };
                etiqueta.SetDynamicResource(VisualElement.StyleProperty, i == 0 ? "ListItemLabelStyle" : "SubLabelStyle");
                etiqueta.SetBinding(Label.TextProperty, campos[i], stringFormat: formatos[i]);
                grid.Children.Add(etiqueta, 1, i);
            }
            return grid;
        }
    }
}
