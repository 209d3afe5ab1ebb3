/*
 * Replaces the application's merged resource dictionaries with the chosen theme's dictionary and
 * saves that choice as an int under the CurrentTheme preference. LoadTheme reads the preference at
 * start, using Dark when nothing is saved, applies the theme, and then lets the platform's
 * INativeServices react to it if one is registered.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using ZendaRa.Dependencies;
using ZendaRa.ThemeResources;

namespace ZendaRa
{
    /// <summary>
    /// Carga en los recursos de la aplicación el diccionario del tema elegido y recuerda la
    /// elección en Preferences para el siguiente inicio.
    /// </summary>
    public static class ThemeManager
    {
        public enum Themes
        {
            Dark,
            Light,
            Orange
        }

        public static void LoadTheme()
        {
            var tema = CurrentTheme();
            ChangeTheme(tema);
            DependencyService.Get<INativeServices>()?.OnThemeChanged(tema);
        }

        public static Themes CurrentTheme()
        {
            // An int saved outside the three members still casts, and ChangeTheme's default branch
            // then loads Dark.
            return (Themes)Preferences.Get("CurrentTheme", (int)Themes.Dark);
        }

        public static void ChangeTheme(Themes theme)
        {
            ResourceDictionary diccionario;
            switch (theme)
            {
                case Themes.Light:
                    diccionario = new LightThemeXam();
                    break;
                case Themes.Orange:
                    diccionario = new OrangeThemeXam();
                    break;
                default:
                    diccionario = new DarkThemeXam();
                    break;
            }

            var temas = Application.Current.Resources.MergedDictionaries;
            // Clearing first leaves only the new theme merged, so a key such as EncabezadoLista
            // resolves from it and not from an older theme. ChangeTheme on its own does not call
            // the native service; only LoadTheme does.
            temas.Clear();
            temas.Add(diccionario);
            Preferences.Set("CurrentTheme", (int)theme);
        }
    }
}
