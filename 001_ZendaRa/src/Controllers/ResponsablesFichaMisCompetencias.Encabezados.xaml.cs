/*
 * Builds the row template for group headers in a grouped list. Each cell is a stack whose
 * background and padding follow the group's Level through a shared converter. Inside it, a
 * two-column grid pairs an expand/collapse icon bound to IsExpand with a label bound to the
 * group's Key. Converters are looked up by key, first in the page's resources and then in the
 * application's.
 */
using ZendaRa.Model;
using IconApp;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisCompetencias : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once for each cell the list creates, so every header gets its own
            // controls and its own converter lookup.
            return new DataTemplate(() =>
            {
                var groupStack = new StackLayout
                {
                    StyleId = "groupStack"
                };
                var groupHeaderConverter = (IValueConverter)FindStaticResource("groupHeaderConverter");
                // The same converter and Level value drive both background colour and padding, so
                // it must return a suitable value for each target property type.
                groupStack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Level", converter: groupHeaderConverter));
                groupStack.SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("Level", converter: groupHeaderConverter));

                var grid = new Grid();
                // The icon gets a fixed 30-unit column and the label takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var icon = new IconView
                {
                    Margin = new Thickness(5, 0, 0, 0)
                };
                Grid.SetColumn(icon, 0);
                icon.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                // The header stack is passed as the converter parameter, so the icon converter can
                // reach the header's container.
                icon.SetBinding(IconView.SourceProperty, new Binding("IsExpand",
                    converter: (IValueConverter)FindStaticResource("groupIconConverter"),
                    converterParameter: groupStack));
                icon.SetValue(IconView.ForegroundProperty, Color.White);
                grid.Children.Add(icon);

                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(3, 5, 3, 5)
                };
                Grid.SetColumn(label, 1);
                label.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                label.SetBinding(Label.TextProperty, new Binding("Key"));
                grid.Children.Add(label);

                groupStack.Children.Add(grid);

                return new ViewCell
                {
                    View = groupStack
                };
            });
        }

        /// <summary>
        /// Page resources take precedence over application resources. Returns null when the key is
        /// in neither dictionary, or when neither dictionary is available.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
