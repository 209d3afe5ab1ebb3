using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZendaRa.ViewModel;

namespace ZendaRa.Model
{
    /// <summary>
    /// Holds one selectable theme entry; only IsSelected raises change notifications, so other
    /// properties set after binding will not refresh the view.
    /// </summary>
    public class AppTheme : ObservableObject
    {
        private bool _isSelected;

        public ThemeManager.Themes ThemeId
            { get; set; }

        public string Title // Title of the theme
            { get; set; }

        public string Description // Description of the theme
            { get; set; }

        public bool IsSelected // Denotes whether or not the AppTheme is selected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty updates the field and notifies listeners of the change.
                SetProperty(ref _isSelected, value);
            }
        }
    }
}
