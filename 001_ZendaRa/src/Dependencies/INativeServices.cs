/*
 * Contract with one callback, OnThemeChanged, that receives a ThemeManager.Themes value.
 */
using Xamarin.Forms;

namespace ZendaRa.Dependencies
{
    public interface INativeServices
    {
        void OnThemeChanged(ThemeManager.Themes theme);
    }
}
