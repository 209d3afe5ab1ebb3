/*
 * Builds in code the group header cell for a grouped list on this page: a ViewCell wrapping a Grid
 * whose single Label shows the group's Key.
 */
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
	public partial class EvaluacionesEvaluadosEvaluacion : ContentPage
    {

        private sealed partial class PlantillaEncabezadoGrupo
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // Dynamic resources track later changes to the resource dictionary, so header
                // colour and style follow runtime resource swaps.
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "EncabezadoLista");
                var lbl = new Label();
                lbl.SetDynamicResource(VisualElement.StyleProperty, "EncabezadoGrupoLista");
                // Resolved against each group's binding context, so groups need a readable Key
                // property.
                lbl.SetBinding(Label.TextProperty, "Key");
                lbl.HorizontalTextAlignment = TextAlignment.Start;
                lbl.VerticalTextAlignment = TextAlignment.Center;
                lbl.Margin = new Thickness(3.0, 5.0, 3.0, 5.0);
                grid.Children.Add(lbl);
                var viewcell = new ViewCell();
                viewcell.View = grid;
                return viewcell;
            }
        }


    }


}
