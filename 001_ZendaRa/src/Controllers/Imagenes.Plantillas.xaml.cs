/*
 * Builds, in code, the item template for the image list. Each item is one Grid with overlapping
 * layers: a cached image, a loading spinner, a selection icon at the top right, a type icon at the
 * top left and a translucent name bar at the bottom. Every layer binds to a property of the item
 * (Imagen, VerIconoCarga, IsSelected, Icono, Name), so the page only needs to supply items with
 * those properties.
 */
using System;
using FFImageLoading.Forms;
using IconApp;
using ImageCircle.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Badge.Abstractions;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
	public partial class Imagenes : ContentPage
	{
		/// <summary>
		/// The factory lambda runs each time the list creates an item view, so every item gets its
		/// own fresh tree of controls.
		/// </summary>
		private DataTemplate CreateImageItemTemplate()
		{
			return new DataTemplate(() =>
			{
				object converter;
				// Page resources are searched first, and application resources only on a miss. If
				// neither has the key, converter stays null and the selection binding below gets
				// no converter.
				if (!Resources.TryGetValue("BoolToImageConverter", out converter) && Application.Current != null)
					Application.Current.Resources.TryGetValue("BoolToImageConverter", out converter);

				// Children get no row or column, so all of them share cell 0,0 and overlap. Later
				// children draw above earlier ones, which puts the image at the bottom and the
				// name bar on top.
				var contenedor = new Grid
				{
					RowSpacing = 0d,
					ColumnSpacing = 0d
				};

				var imagen = new CachedImage
				{
					ErrorPlaceholder = "error.png",
					CacheDuration = TimeSpan.FromDays(30),
					RetryCount = 3,
					RetryDelay = 450,
					DownsampleToViewSize = true
				};
				// Each item shows its own Imagen value and falls back to error.png when loading
				// fails after the retries.
				imagen.SetBinding(CachedImage.SourceProperty, "Imagen");
				contenedor.Children.Add(imagen);

				var busyIndicator = new SfBusyIndicator
				{
					StyleId = "BusyIndicator",
					AnimationType = AnimationTypes.CircularMaterial,
					Title = "",
					HeightRequest = 25d,
					WidthRequest = 25d
				};
				busyIndicator.SetDynamicResource(VisualElement.StyleProperty, "sfbusyindicator");
				busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "VerIconoCarga");
				// Visibility and busy state follow the same flag, so the spinner disappears
				// entirely once loading ends.
				busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "VerIconoCarga");
				contenedor.Children.Add(busyIndicator);

				var seleccion = new Grid
				{
					ColumnSpacing = 0d,
					RowSpacing = 0d,
					Opacity = 1d,
					HorizontalOptions = LayoutOptions.End,
					Padding = new Thickness(5d),
					VerticalOptions = LayoutOptions.Start
				};
				var selectionImage = new IconView
				{
					StyleId = "selectionImage",
					HeightRequest = 25d,
					WidthRequest = 25d,
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.End
				};
				selectionImage.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
				selectionImage.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
				// IsSelected both shows the icon and, through the converter, chooses which icon it
				// shows.
				selectionImage.SetBinding(IconView.SourceProperty, new Binding("IsSelected", converter: converter as IValueConverter));
				seleccion.Children.Add(selectionImage);
				contenedor.Children.Add(seleccion);

				var tipo = new Grid
				{
					ColumnSpacing = 0d,
					RowSpacing = 0d,
					Opacity = 1d,
					HorizontalOptions = LayoutOptions.Start,
					Padding = new Thickness(5d),
					VerticalOptions = LayoutOptions.Start
				};
				var tipoImagen = new IconView
				{
					StyleId = "tipoImagen",
					HeightRequest = 25d,
					WidthRequest = 25d,
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Start,
					IsVisible = true
				};
				tipoImagen.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
				tipoImagen.SetBinding(IconView.SourceProperty, "Icono");
				tipo.Children.Add(tipoImagen);
				contenedor.Children.Add(tipo);

				var encabezado = new Grid
				{
					VerticalOptions = LayoutOptions.End,
					ColumnSpacing = 0d,
					Opacity = 0.85,
					HeightRequest = new OnPlatform<double>
					{
						WinPhone = new OnIdiom<double> { Phone = 30d, Tablet = 40d },
						Android = new OnIdiom<double> { Phone = 30d, Tablet = 40d },
						iOS = new OnIdiom<double> { Phone = 30d, Tablet = 40d }
					}
				};
				encabezado.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");

				var nombre = new Label
				{
					FontAttributes = FontAttributes.Bold,
					VerticalTextAlignment = TextAlignment.Center,
					Margin = new Thickness(5d, 0d, 0d, 0d),
					HorizontalTextAlignment = TextAlignment.Start,
					FontSize = new OnPlatform<double>
					{
						WinPhone = new OnIdiom<double> { Phone = 12d, Tablet = 18d },
						Android = new OnIdiom<double> { Phone = 12d, Tablet = 15d },
						iOS = new OnIdiom<double> { Phone = 12d, Tablet = 15d }
					}
				};
				nombre.SetBinding(Label.TextProperty, "Name");
				nombre.SetDynamicResource(Label.TextColorProperty, "PrimaryTintColor");
				encabezado.Children.Add(nombre);
				contenedor.Children.Add(encabezado);

				return contenedor;
			});
		}
	}
}
