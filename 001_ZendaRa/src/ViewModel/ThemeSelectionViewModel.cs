/*
 * Builds the theme list for a selection screen and marks the active theme. When SelectedTheme is
 * assigned, it updates every IsSelected flag, calls ThemeManager.ChangeTheme and, on Android only,
 * notifies the native service as well.
 */
using System.Collections.Generic;
using System.Linq;
using ZendaRa.Dependencies;
using ZendaRa.Model;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class ThemeSelectionViewModel : BaseViewModel
    {
        List<AppTheme> _themes;
        AppTheme _selectedTheme;

        public ThemeSelectionViewModel()
        {
            Title = "Temas";
            Themes = new List<AppTheme>
            {
                new AppTheme()
                {
                    ThemeId = ThemeManager.Themes.Dark,
                    Title = "Tema por defecto",
                    Description = "Proporciona una experiencia oscura"
                },
                new AppTheme()
                {
                    ThemeId = ThemeManager.Themes.Light,
                    Title = "Tema claro azul",
                    Description = "Proporciona una experiencia clara"
                },
                new AppTheme()
                {
                    ThemeId = ThemeManager.Themes.Orange,
                    Title = "Tema claro naranja",
                    Description = "Proporciona una experiencia clara"
                }
            };

            // Requires CurrentTheme() to return one of the three IDs listed above. The matching
            // entry is flagged so the list opens showing the active theme.
            Themes.FirstOrDefault(x => x.ThemeId == ThemeManager.CurrentTheme()).IsSelected = true;
        }

        public List<AppTheme> Themes { get => _themes; set => SetProperty(ref _themes, value); }
        /// <summary>
        /// OnThemeSelected runs on every non-null assignment, whatever SetProperty decides, so
        /// choosing the current theme again reapplies it. Assigning null is stored but applies
        /// nothing.
        /// </summary>
        public AppTheme SelectedTheme { get => _selectedTheme;  set { SetProperty(ref _selectedTheme, value); if (value != null) OnThemeSelected(value); } }

        void OnThemeSelected(AppTheme selectedTheme)
        {
            foreach (var theme in Themes)
            {
                // Compares by ThemeId rather than by reference, so an entry is flagged only when
                // its ID matches and every other entry is cleared.
                theme.IsSelected = theme.ThemeId == selectedTheme.ThemeId;
            }
            ThemeManager.ChangeTheme(selectedTheme.ThemeId);
            // Runs after the shared theme change; only Android receives the extra native callback,
            // with the same theme ID.
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<INativeServices>().OnThemeChanged(selectedTheme.ThemeId);
            }
        }
    }
}
