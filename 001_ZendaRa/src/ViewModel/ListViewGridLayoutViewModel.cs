namespace ZendaRa.ViewModel
{
    /// <summary>
    /// Encabezado de la cuadrícula de imágenes: título, cantidad seleccionada y visibilidad de los
    /// iconos de compartir y borrar.
    /// </summary>
    public class ListViewGridLayoutViewModel : ObservableObject
    {
        string titleInfo;
        string headerInfo;
        bool isVisible;

        public string TitleInfo { get => titleInfo; set => SetProperty(ref titleInfo, value); }

        public string HeaderInfo { get => headerInfo; set => SetProperty(ref headerInfo, value); }

        public bool IsVisible { get => isVisible; set => SetProperty(ref isVisible, value); }
    }
}
