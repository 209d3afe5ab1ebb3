/*
 * Builds in code the row template for a list of people being evaluated. Each row is a grid with a
 * circular photo on the left and the name and job title stacked in the middle column. A small
 * status icon sits in the right column. Item values arrive through bindings to the item's
 * properties, while colors and styles come from dynamic resources, so a theme change also updates
 * rows that already exist.
 */
using IconApp;
using ImageCircle.Forms.Plugin.Abstractions;
using Plugin.Media;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{

    public partial class EvaluacionesEvaluadosEvaluacion : ContentPage
    {
        private DataTemplate CreateEvaluadoItemTemplate()
        {
            // The factory lambda runs for each row the list creates, so every row gets its own
            // grid and controls instead of sharing instances.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(0, 5, 0, 5) };
                // Column 0 is fixed at 85 to fit the 80-wide image with a little room. Column 2 is
                // fixed at 25 for the 20-wide icon, and the star column takes the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(85) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
                // Four auto rows are defined, but only rows 0 and 1 get their own content; the
                // image spans all four.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var xfImage = new CircleImage
                {
                    StyleId = "xfImage",
                    Aspect = Aspect.AspectFill,
                    WidthRequest = 80,
                    HeightRequest = 80,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    BorderThickness = 4f
                };
                Grid.SetColumn(xfImage, 0);
                Grid.SetRow(xfImage, 0);
                Grid.SetRowSpan(xfImage, 4);
                // Fill and border read the same resource key, so the photo's background and its
                // ring always share one color.
                xfImage.SetDynamicResource(CircleImage.FillColorProperty, "NavigationBarColor");
                xfImage.SetBinding(Image.SourceProperty, "ImageSource");
                xfImage.SetDynamicResource(CircleImage.BorderColorProperty, "NavigationBarColor");
                grid.Children.Add(xfImage);

                var nombreLabel = new Label();
                nombreLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
                nombreLabel.SetBinding(Label.TextProperty, "NOMBRE");
                Grid.SetColumn(nombreLabel, 1);
                Grid.SetRow(nombreLabel, 0);
                grid.Children.Add(nombreLabel);

                // Word wrap lets a long job title use several lines in row 1 instead of being cut
                // off.
                var puestoLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
                puestoLabel.SetDynamicResource(VisualElement.StyleProperty, "SubLabelStyle");
                puestoLabel.SetBinding(Label.TextProperty, "Puesto");
                Grid.SetColumn(puestoLabel, 1);
                Grid.SetRow(puestoLabel, 1);
                grid.Children.Add(puestoLabel);

                var estadoIcon = new IconView
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    VerticalOptions = LayoutOptions.Start
                };
                // The icon image is fixed, so only the bound foreground color from each item shows
                // that item's status.
                estadoIcon.SetBinding(IconView.ForegroundProperty, "ColorEvaluado");
                estadoIcon.SetValue(IconView.SourceProperty, "evaluacioncompleta.png");
                Grid.SetRow(estadoIcon, 0);
                Grid.SetColumn(estadoIcon, 2);
                grid.Children.Add(estadoIcon);

                return grid;
            });
        }
    }
}
