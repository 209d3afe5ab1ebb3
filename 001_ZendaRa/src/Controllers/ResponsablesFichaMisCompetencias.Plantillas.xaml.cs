/*
 * Builds, in code, the visual tree for one competency entry on this page. It is a grid holding an
 * icon, the competency name, a percentage label, and a horizontal Syncfusion linear gauge. Every
 * value shown comes from data bindings by property name, and colors and styles come from dynamic
 * resource keys. So the returned tree shows nothing useful until a BindingContext exposing those
 * properties reaches it.
 */
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisCompetencias : ContentPage
    {
        /// <summary>
        /// Holds only the template factory and no state, so separate calls share nothing.
        /// </summary>
        private sealed class MisCompetenciasTemplate
        {
            /// <summary>
            /// Each call creates a fresh, unattached grid and returns it typed as object. Its
            /// bindings resolve against whatever BindingContext the grid later inherits or
            /// receives.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid linearGaugeGrid = new Grid() { Margin = new Thickness(0, 5, 0, 5) };
                StackLayout linearGaugeIconsLayout = new StackLayout();
                Grid linearGaugeIconsGrid = new Grid();
                Label linearGaugeNameLabel = new Label();
                Label linearGaugeValueLabel = new Label();
                SfLinearGauge linearGauge = new SfLinearGauge() { StyleId = "lineargauge" };

                // The columns are a fixed 40-unit icon column, a star column taking the remaining
                // width for the name and gauge, and an Auto column sized to the percentage label.
                // The rows are Auto for the header line, 90 for the gauge, and 10. Nothing is
                // placed in the 10-unit row, so it only adds space below the gauge.
                linearGaugeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });
                linearGaugeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                linearGaugeGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                linearGaugeGrid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                linearGaugeGrid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("90") });
                linearGaugeGrid.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10") });

                // The icon stack spans rows 0 and 1, so the icon column runs beside both the name
                // line and the gauge.
                Grid.SetColumn(linearGaugeIconsLayout, 0); Grid.SetRowSpan(linearGaugeIconsLayout, 2);
                linearGaugeIconsLayout.HorizontalOptions = LayoutOptions.Start;
                BoxView boxView = new BoxView();
                // Styles set through SetDynamicResource are looked up by key in the resource
                // dictionaries and follow later changes to that key, unlike a one-time assignment.
                boxView.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
                Grid.SetRow(boxView, 0);
                // The box and the icon share row 0 of the inner grid and overlap; the icon, added
                // second, is drawn on top of the box.
                linearGaugeIconsGrid.Children.Add(boxView);
                IconApp.IconView listIcon = new IconApp.IconView();
                listIcon.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                Grid.SetRow(listIcon, 0);
                linearGaugeIconsGrid.Children.Add(listIcon);
                linearGaugeIconsLayout.Children.Add(linearGaugeIconsGrid);
                linearGaugeGrid.Children.Add(linearGaugeIconsLayout);

                linearGaugeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
                linearGaugeNameLabel.SetBinding(Label.TextProperty, new Xamarin.Forms.Binding("NOMBRECOMP"));
                Grid.SetColumn(linearGaugeNameLabel, 1); Grid.SetRow(linearGaugeNameLabel, 0);
                linearGaugeGrid.Children.Add(linearGaugeNameLabel);

                linearGaugeValueLabel.SetDynamicResource(VisualElement.StyleProperty, "CumpLabelStyle");
                Grid.SetColumn(linearGaugeValueLabel, 2); Grid.SetRow(linearGaugeValueLabel, 0);
                // The string format appends a percent sign, so a bound value of 75 displays as
                // "75%".
                linearGaugeValueLabel.SetBinding(Label.TextProperty, new Xamarin.Forms.Binding("VALORCUMP_PROMESCALA", stringFormat: "{0}%"));
                linearGaugeGrid.Children.Add(linearGaugeValueLabel);

                Grid.SetRow(linearGauge, 1); Grid.SetColumn(linearGauge, 1);
                linearGauge.Orientation = Orientation.Horizontal;
                linearGauge.HorizontalOptions = LayoutOptions.CenterAndExpand;
                linearGauge.VerticalOptions = LayoutOptions.Start;

                LinearHeader linearHeader = new LinearHeader();
                // The gauge header shows the evaluation value text above the scale, in bold
                // 14-point text tinted by the theme's primary text color.
                linearHeader.SetBinding(LinearHeader.TextProperty, new Xamarin.Forms.Binding("VALOREVALUACIONESCALA"));
                linearHeader.SetDynamicResource(LinearHeader.ForegroundColorProperty, "PrimaryTextColor");
                linearHeader.TextSize = 14;
                linearHeader.FontAttributes = FontAttributes.Bold;
                linearHeader.Offset = new Point(0.5, 0.2);
                linearGauge.Header = linearHeader;

                LinearScale linearScale = new LinearScale();
                linearScale.ScaleBarSize = 15;
                linearScale.SetDynamicResource(LinearScale.ScaleBarColorProperty, "BoxViewIconos");
                // With a minimum of 0, an interval of 1 and a bound maximum, a maximum of 5 gives
                // major labels 0 through 5. One minor tick falls between each pair of major ticks.
                linearScale.MinorTicksPerInterval = 1;
                linearScale.SetDynamicResource(LinearScale.LabelColorProperty, "PrimaryTextColor");
                linearScale.ShowLabels = true;
                linearScale.LabelFontSize = 10;
                linearScale.Interval = 1;
                linearScale.MinimumValue = 0;
                linearScale.SetBinding(LinearScale.MaximumValueProperty, new Xamarin.Forms.Binding("ESCALASMOSTRAR"));

                // The five colored bands are chained: each band after the first starts at the
                // property the previous band ends on. For example, bound values 1, 2, 3, 4 and 5
                // give contiguous bands 0–1, 1–2, 2–3, 3–4 and 4–5. Changing one boundary property
                // moves the shared edge of two neighboring bands together.
                LinearRange linearRange1 = new LinearRange() { StartValue = 0 };
                linearRange1.SetBinding(LinearRange.EndValueProperty, new Xamarin.Forms.Binding("VALORESCALA1"));
                linearRange1.SetBinding(LinearRange.ColorProperty, new Xamarin.Forms.Binding("COLORESCALA1"));
                linearScale.Ranges.Add(linearRange1);

                LinearRange linearRange2 = new LinearRange();
                linearRange2.SetBinding(LinearRange.StartValueProperty, new Xamarin.Forms.Binding("VALORESCALA1"));
                linearRange2.SetBinding(LinearRange.EndValueProperty, new Xamarin.Forms.Binding("VALORESCALA2"));
                linearRange2.SetBinding(LinearRange.ColorProperty, new Xamarin.Forms.Binding("COLORESCALA2"));
                linearScale.Ranges.Add(linearRange2);

                LinearRange linearRange3 = new LinearRange();
                linearRange3.SetBinding(LinearRange.StartValueProperty, new Xamarin.Forms.Binding("VALORESCALA2"));
                linearRange3.SetBinding(LinearRange.EndValueProperty, new Xamarin.Forms.Binding("VALORESCALA3"));
                linearRange3.SetBinding(LinearRange.ColorProperty, new Xamarin.Forms.Binding("COLORESCALA3"));
                linearScale.Ranges.Add(linearRange3);

                LinearRange linearRange4 = new LinearRange();
                linearRange4.SetBinding(LinearRange.StartValueProperty, new Xamarin.Forms.Binding("VALORESCALA3"));
                linearRange4.SetBinding(LinearRange.EndValueProperty, new Xamarin.Forms.Binding("VALORESCALA4"));
                linearRange4.SetBinding(LinearRange.ColorProperty, new Xamarin.Forms.Binding("COLORESCALA4"));
                linearScale.Ranges.Add(linearRange4);

                LinearRange linearRange5 = new LinearRange();
                linearRange5.SetBinding(LinearRange.StartValueProperty, new Xamarin.Forms.Binding("VALORESCALA4"));
                linearRange5.SetBinding(LinearRange.EndValueProperty, new Xamarin.Forms.Binding("VALORESCALA5"));
                linearRange5.SetBinding(LinearRange.ColorProperty, new Xamarin.Forms.Binding("COLORESCALA5"));
                linearScale.Ranges.Add(linearRange5);

                // Major and minor ticks share thickness and color and differ only in length, 8
                // against 4, which keeps the two kinds apart visually.
                LinearTickSettings majorTickSettings = new LinearTickSettings();
                majorTickSettings.Thickness = 1;
                majorTickSettings.SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
                majorTickSettings.Length = 8;
                linearScale.MajorTickSettings = majorTickSettings;

                LinearTickSettings minorTickSettings = new LinearTickSettings();
                minorTickSettings.Thickness = 1;
                minorTickSettings.SetDynamicResource(LinearTickSettings.ColorProperty, "PrimaryTextColor");
                minorTickSettings.Length = 4;
                linearScale.MinorTickSettings = minorTickSettings;

                // The bar pointer fills the scale from its start up to the bound average value and
                // animates toward each new value.
                BarPointer barPointer = new BarPointer()
                {
                    StyleId = "BarPointer",
                    EnableAnimation = true,
                    AnimationDuration = 2
                };
                barPointer.SetDynamicResource(LinearPointer.ColorProperty, "CumpCompetencia");
                barPointer.SetBinding(BarPointer.ValueProperty, new Xamarin.Forms.Binding("PROMVALORESCALA"));
                linearScale.Pointers.Add(barPointer);

                // The configured scale, with its ranges, ticks and pointer, is attached to the
                // gauge. The gauge then goes into the star column of row 1 as the last child of
                // the grid.
                linearGauge.Scales.Add(linearScale);
                linearGaugeGrid.Children.Add(linearGauge);

                return linearGaugeGrid;
            }
        }
    }
}
