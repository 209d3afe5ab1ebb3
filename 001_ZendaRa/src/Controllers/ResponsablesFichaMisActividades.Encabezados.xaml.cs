/*
 * Builds the data template for the list's group header cells. Each cell is a StackLayout whose
 * colour and padding follow the group's Level, holding a grid with an expand icon driven by
 * IsExpand and a title showing Key. Both converters are looked up in the page's Resources each
 * time a cell is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisActividades : ContentPage
    {
        /// <summary>
        /// Plantilla del encabezado de grupo de la lista.
        /// </summary>
        private DataTemplate CrearPlantillaEncabezadoGrupo()
        {
            // The factory runs once per header cell, so every cell gets its own views and
            // bindings.
            return new DataTemplate(() =>
            {
                StackLayout groupStack = new StackLayout
                {
                    StyleId = "groupStack"
                };
                // The same converter feeds both BackgroundColor and Padding from Level, so it must
                // return a value of each target's type.
                groupStack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Level", converter: (IValueConverter)Resources["groupHeaderConverter"]));
                groupStack.SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("Level", converter: (IValueConverter)Resources["groupHeaderConverter"]));

                // The icon column is fixed at 30 units, and the title takes the remaining width.
                Grid grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(30) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                IconApp.IconView icono = new IconApp.IconView
                {
                    Margin = new Thickness(5, 0, 0, 0)
                };
                Grid.SetColumn(icono, 0);
                icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                // The header's own StackLayout is passed as the converter parameter, which gives
                // the icon converter this cell's container.
                icono.SetBinding(IconApp.IconView.SourceProperty,
                                 new Binding("IsExpand",
                                             converter: (IValueConverter)Resources["groupIconConverter"],
                                             converterParameter: groupStack));
                icono.SetValue(IconApp.IconView.ForegroundProperty, Color.White);
                grid.Children.Add(icono);

                Label titulo = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(3, 5, 3, 5)
                };
                Grid.SetColumn(titulo, 1);
                // A dynamic resource lets a later change to the style reach headers that already
                // exist.
                titulo.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                titulo.SetBinding(Label.TextProperty, new Binding("Key"));
                grid.Children.Add(titulo);

                groupStack.Children.Add(grid);

                return new ViewCell
                {
                    View = groupStack
                };
            });
        }
    }
}
