/*
 * Sets up a page with two charts, grafBarras and grafLineas, whose four series all take their
 * items from the static IndicadorDetalle.per. Both chart titles show
 * IndicadorDetalle.nombreIndicador with the same styling, so both statics must be set before this
 * page is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndicadoresGraficos : ContentPage
    {
        string NombreInd;

        object GetResourceValue(string keyName)
        {
            // If the key is absent, obj is left null. The (Color) casts below would then throw
            // when unboxing.
            Application.Current.Resources.TryGetValue(keyName, out object obj);
            return obj;
        }

        public IndicadoresGraficos()
        {
            InitializeComponent();

            // The name is copied once here, so later changes to the static field do not reach the
            // titles.
            NombreInd = IndicadorDetalle.nombreIndicador;

            // Real and target series share one collection and differ only in which item properties
            // they bind.
            ValoresReales.ItemsSource = IndicadorDetalle.per;
            ValoresMeta.ItemsSource = IndicadorDetalle.per;
            ValoresRealesLinea.ItemsSource = IndicadorDetalle.per;
            ValoresMetaLinea.ItemsSource = IndicadorDetalle.per;

            grafBarras.Title.Text = NombreInd;
            grafBarras.Title.TextColor = (Color)GetResourceValue("GráficoColorTitulo");
            grafBarras.Title.FontAttributes = FontAttributes.Bold;
            grafBarras.Title.FontSize = 16;

            grafLineas.Title.Text = NombreInd;
            grafLineas.Title.TextColor = (Color)GetResourceValue("GráficoColorTitulo");
            grafLineas.Title.FontAttributes = FontAttributes.Bold;
            grafLineas.Title.FontSize = 16;
        }
    }
}
