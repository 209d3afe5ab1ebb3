/*
 * Builds, in code, the row layout for each item of the page's indicator list: a styled icon, the
 * indicator name and its compliance value, side by side. The constructor assigns the template only
 * after InitializeComponent has created listaIndicadores from the XAML. Styles are applied as
 * dynamic resources, so rows pick up later changes to the resource dictionaries.
 */
using Syncfusion.SfGauge.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa
{
    public partial class ObjetivoDetalle : ContentPage
    {
        public ObjetivoDetalle()
        {
            InitializeComponent();
            listaIndicadores.ItemTemplate = CrearPlantillaIndicador();
        }

        private static DataTemplate CrearPlantillaIndicador()
        {
            // The factory runs once per realized list item, so each row gets its own controls, and
            // its bindings resolve against that item's BindingContext.
            return new DataTemplate(() =>
            {
                var fila = new Grid { Margin = new Thickness(0, 0, 0, 15) };
                // The icon column is fixed at 40 units, the name column takes the remaining width,
                // and the compliance column sizes to its text.
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                fila.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var contenedorIcono = new StackLayout { HorizontalOptions = LayoutOptions.Start };
                Grid.SetColumn(contenedorIcono, 0);

                var icono = new Grid();

                var fondoIcono = new BoxView();
                fondoIcono.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
                Grid.SetRow(fondoIcono, 0);
                icono.Children.Add(fondoIcono);

                var imagenIcono = new IconApp.IconView();
                imagenIcono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                // The image shares row 0 with the background box and is added after it, so it
                // draws on top.
                Grid.SetRow(imagenIcono, 0);
                icono.Children.Add(imagenIcono);

                contenedorIcono.Children.Add(icono);
                fila.Children.Add(contenedorIcono);

                var nombre = new Label();
                nombre.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
                // A bound property that the item lacks leaves the label empty instead of throwing.
                nombre.SetBinding(Label.TextProperty, "NOMBREIND");
                Grid.SetColumn(nombre, 1);
                fila.Children.Add(nombre);

                var cumplimiento = new Label();
                cumplimiento.SetDynamicResource(VisualElement.StyleProperty, "CumpLabelStyle");
                Grid.SetColumn(cumplimiento, 2);
                cumplimiento.SetBinding(Label.TextProperty, "CUMPINDICADOR");
                fila.Children.Add(cumplimiento);

                return fila;
            });
        }
    }
}
