/*
 * Builds the right-swipe template for the evaluation page: a grid split into two equal columns,
 * each filled with a themed background and a centered white 25×25 icon. The left icon is hooked to
 * datosEscala_BindingContextChanged and the right one to comentarios_BindingContextChanged, so
 * each reacts whenever the row data reaches it.
 */
using IconApp;
using Xamarin.Forms;

#pragma warning disable CS0612 // El tipo o el miembro están obsoletos

namespace ZendaRa.Controllers
{
	public partial class EvaluacionesEvaluar : ContentPage
	{
        /// <summary>
        /// Each call returns a brand-new grid, so every row gets its own icons and handler
        /// subscriptions. Two Star columns split the width equally.
        /// </summary>
        private Grid CrearPlantillaDeslizarDerecha()
        {
            var plantilla = new Grid();
            plantilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            plantilla.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var gridEscala = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // A dynamic resource rather than a fixed color, so the background updates if the
            // "EncabezadoLista" resource changes at runtime.
            gridEscala.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
            Grid.SetColumn(gridEscala, 0);

            // Centered inside a filling cell, this container keeps the icon in the middle of its
            // half.
            var contenedorEscala = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var iconoEscala = new IconView
            {
                HeightRequest = 25d,
                WidthRequest = 25d,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(iconoEscala, 0);
            Grid.SetRow(iconoEscala, 0);
            iconoEscala.SetValue(IconView.ForegroundProperty, Color.White);
            iconoEscala.SetValue(IconView.SourceProperty, "acercade.png");
            // Subscribing before the icon joins the tree means the handler also catches the first
            // context that flows down from the template.
            iconoEscala.BindingContextChanged += datosEscala_BindingContextChanged;

            contenedorEscala.Children.Add(iconoEscala);
            gridEscala.Children.Add(contenedorEscala);
            plantilla.Children.Add(gridEscala);

            var gridComentarios = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            gridComentarios.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
            // Column 1 puts the comments action in the right half.
            Grid.SetColumn(gridComentarios, 1);

            var contenedorComentarios = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            var iconoComentarios = new IconView
            {
                HeightRequest = 25d,
                WidthRequest = 25d,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(iconoComentarios, 0);
            Grid.SetRow(iconoComentarios, 0);
            iconoComentarios.SetValue(IconView.ForegroundProperty, Color.White);
            iconoComentarios.SetValue(IconView.SourceProperty, "comentarios");
            // Same pattern as the left icon, with its own handler for the comments action.
            iconoComentarios.BindingContextChanged += comentarios_BindingContextChanged;

            contenedorComentarios.Children.Add(iconoComentarios);
            gridComentarios.Children.Add(contenedorComentarios);
            plantilla.Children.Add(gridComentarios);

            return plantilla;
        }
    }
}
