/*
 * Builds in code the list templates for a page of indicators: a group header cell, and a row grid
 * for each indicator. Styles are attached as dynamic resources by key, so the views take up later
 * resource changes, and text comes from bindings to item properties. The header's converters are
 * fetched from the page's resources or the application's. AgregarEtiqueta creates each bound label
 * in the row and places it.
 */
using IconApp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaMisIndicadores : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The lookups run inside the factory, so resources are resolved each time a header
            // cell is created, not when the template is built.
            return new DataTemplate(() =>
            {
                var groupHeaderConverter = (IValueConverter)FindStaticResource("groupHeaderConverter");
                var groupIconConverter = (IValueConverter)FindStaticResource("groupIconConverter");

                var groupStack = new StackLayout { StyleId = "groupStack" };
                // Background and padding both come from the group's Level through the same
                // converter.
                groupStack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Level", converter: groupHeaderConverter));
                groupStack.SetBinding(Xamarin.Forms.Layout.PaddingProperty, new Binding("Level", converter: groupHeaderConverter));

                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var icon = new IconView { Margin = new Thickness(5, 0, 0, 0) };
                Grid.SetColumn(icon, 0);
                icon.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
                // The header's own layout is passed as the converter parameter, so the icon
                // converter receives it along with IsExpand.
                icon.SetBinding(IconView.SourceProperty, new Binding("IsExpand", converter: groupIconConverter, converterParameter: groupStack));
                icon.SetValue(IconView.ForegroundProperty, Color.White);
                grid.Children.Add(icon);

                var title = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(3, 5, 3, 5)
                };
                Grid.SetColumn(title, 1);
                title.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                title.SetBinding(Label.TextProperty, new Binding("Key"));
                grid.Children.Add(title);

                groupStack.Children.Add(grid);

                return new ViewCell { View = groupStack };
            });
        }

        /// <summary>
        /// Plantilla de cada indicador de la lista (la fila de ResponsablesFichaMisIndicadores.xaml).
        /// </summary>
        private object LoadItemTemplate()
        {
            // The row has three columns: a fixed 40-unit icon column, a star column for the
            // labels, and an auto column on the right. It also has six auto rows, one for the name
            // and one for each of the five sub-labels.
            var fila = new Grid { Margin = new Thickness(0, 5, 0, 5) };
            fila.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int i = 0; i < 6; i++)
            {
                fila.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var caja = new BoxView();
            caja.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
            var icono = new IconView();
            icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
            // The box and the icon share one cell of the inner grid, so the icon is drawn over the
            // box.
            var iconos = new StackLayout { HorizontalOptions = LayoutOptions.Start, Children = { new Grid { Children = { caja, icono } } } };
            // The icon block sits in column 0 by default and spans rows 0 and 1.
            Grid.SetRowSpan(iconos, 2);
            fila.Children.Add(iconos);

            AgregarEtiqueta(fila, "ListItemLabelStyle", "NOMBRE", null, 1, 0);
            AgregarEtiqueta(fila, "CumpLabelStyle", "PorcCumplimiento", null, 2, 0);
            // The "N" format uses the current culture, so in en-US a value of 85.5 shows as
            // "Evaluación: 85.50%".
            AgregarEtiqueta(fila, "SubLabelStyle", "CumplimientoResp", "Evaluación: {0:N}%", 1, 1);
            AgregarEtiqueta(fila, "SubLabelStyle", "VALORREAL", "Valor real: {0:N}", 1, 2);
            AgregarEtiqueta(fila, "SubLabelStyle", "VALORMETA", "Valor meta: {0:N}", 1, 3);
            // Tail truncation cuts long period and weight texts at the end instead of wrapping
            // them.
            AgregarEtiqueta(fila, "SubLabelStyle", "PERIODO", "Período: {0}", 1, 4).LineBreakMode = LineBreakMode.TailTruncation;
            AgregarEtiqueta(fila, "SubLabelStyle", "PESO", "Peso: {0}", 1, 5).LineBreakMode = LineBreakMode.TailTruncation;
            return fila;
        }

        /// <summary>
        /// Returns the label so the caller can set further properties on it, as the period and
        /// weight rows do.
        /// </summary>
        private static Label AgregarEtiqueta(Grid fila, string estilo, string campo, string formato, int columna, int renglon)
        {
            var etiqueta = new Label();
            etiqueta.SetDynamicResource(VisualElement.StyleProperty, estilo);
            etiqueta.SetBinding(Label.TextProperty, new Binding(campo, stringFormat: formato));
            // This Add overload takes the column first and then the row.
            fila.Children.Add(etiqueta, columna, renglon);
            return etiqueta;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win. Otherwise the application dictionary's indexer is used, which
            // throws for a missing key and yields null when there is no current application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current?.Resources[key];
        }
    }
}
