namespace ZendaRa.ViewModel
{
    /// <summary>
    /// ObservableObject con el título que muestra la página.
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        string title;

        public string Title { get => title; set => SetProperty(ref title, value); }
    }
}
