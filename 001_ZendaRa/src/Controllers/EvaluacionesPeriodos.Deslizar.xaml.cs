/*
 * Builds the view shown when a list row is swiped: a grid split into a red delete panel and an
 * edit panel. Each panel centers a white icon. The icons connect to the swiped row only through
 * their BindingContextChanged handlers, because no command or gesture is attached here.
 */
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;

using Xamarin.Essentials;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using IconApp;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesPeriodos : ContentPage
    {
        /// <summary>
        /// The factory lambda runs each time the template is turned into a view, so every swiped
        /// row gets its own grid, icons and handler subscriptions.
        /// </summary>
        private DataTemplate CrearPlantillaDeslizarDerecha()
        {
            return new DataTemplate(() =>
            {
                var plantilla = new Grid();
                // Two star columns split the width equally; a row 300 units wide gives 150 to
                // delete and 150 to edit.
                plantilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                plantilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Borrar
                var panelBorrar = new Grid
                {
                    BackgroundColor = Color.Red,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(panelBorrar, 0);

                // The panel fills its column while this inner grid only centers the icon, so the
                // coloured background covers the whole half.
                var contenedorBorrar = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var borrar = new IconView
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetColumn(borrar, 0);
                Grid.SetRow(borrar, 0);
                borrar.SetValue(IconView.ForegroundProperty, Color.White);
                borrar.SetValue(IconView.SourceProperty, "borrar.png");
                // The icon learns its row only when the list assigns its BindingContext, which
                // raises this event.
                borrar.BindingContextChanged += Borrar_BindingContextChanged;

                contenedorBorrar.Children.Add(borrar);
                panelBorrar.Children.Add(contenedorBorrar);
                plantilla.Children.Add(panelBorrar);

                // Editar
                var panelEditar = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // A dynamic resource keeps this colour tied to the dictionary entry, so replacing
                // that entry at runtime recolours the panel.
                panelEditar.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
                Grid.SetColumn(panelEditar, 1);

                var contenedorEditar = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };

                var editar = new IconView
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetColumn(editar, 0);
                Grid.SetRow(editar, 0);
                editar.SetValue(IconView.ForegroundProperty, Color.White);
                editar.SetValue(IconView.SourceProperty, "editar.png");
                editar.BindingContextChanged += Editar_BindingContextChanged;

                contenedorEditar.Children.Add(editar);
                panelEditar.Children.Add(contenedorEditar);
                plantilla.Children.Add(panelEditar);

                // The two-column grid is the template's root view.
                return plantilla;
            });
        }
    }
}
