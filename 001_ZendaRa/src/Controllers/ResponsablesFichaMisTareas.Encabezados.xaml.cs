/*
 * Builds the view cell for a grouped list's group header in code. The header is a stack whose
 * background and padding follow the group's Level, holding a two-column grid with an icon bound to
 * IsExpand and a label bound to Key. Each converter is found by key, first in the resource
 * dictionaries of the elements in parentValues, then in the application's resources.
 */
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisTareas : ContentPage
    {
        private sealed partial class PlantillaEncabezadoGrupo
        {
            /// <summary>
            /// Elements searched in array order for resources. It may be null, in which case only
            /// application resources are searched.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                var groupStack = new StackLayout { StyleId = "groupStack" };
                // The same Level binding and converter set both the background color and the
                // padding. If the key is not found, the cast gives null and the binding has no
                // converter.
                groupStack.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("Level", converter: FindResource("groupHeaderConverter") as IValueConverter));
                groupStack.SetBinding(Xamarin.Forms.Layout.PaddingProperty,
                    new Binding("Level", converter: FindResource("groupHeaderConverter") as IValueConverter));

                var grid = new Grid();
                // The icon gets a fixed 30-unit column and the label takes all remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var icon = new IconApp.IconView();
                Grid.SetColumn(icon, 0);
                icon.Margin = new Thickness(5, 0, 0, 0);
                icon.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                // groupStack is passed as the converter parameter, so the converter can reach this
                // header's own stack.
                icon.SetBinding(IconApp.IconView.SourceProperty,
                    new Binding("IsExpand",
                        converter: FindResource("groupIconConverter") as IValueConverter,
                        converterParameter: groupStack));
                icon.SetValue(IconApp.IconView.ForegroundProperty, Color.White);
                grid.Children.Add(icon);

                var keyLabel = new Label();
                Grid.SetColumn(keyLabel, 1);
                keyLabel.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                keyLabel.SetBinding(Label.TextProperty, new Binding("Key"));
                keyLabel.HorizontalTextAlignment = TextAlignment.Start;
                keyLabel.VerticalTextAlignment = TextAlignment.Center;
                keyLabel.Margin = new Thickness(3, 5, 3, 5);
                grid.Children.Add(keyLabel);

                groupStack.Children.Add(grid);
                viewCell.View = groupStack;
                return viewCell;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    // The first element whose dictionary holds the key wins, so earlier entries
                    // override later ones and the application's resources.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
