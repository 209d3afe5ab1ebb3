/*
 * The constructor fills Items with two fixed menu entries, each with a name, a string Id and an
 * icon file.
 */
using Xamarin.Forms;
using ZendaRa.Model;
using System.Collections.ObjectModel;


namespace ZendaRa.ViewModel
{
    public class PlanesTareasMasViewModel : ContentPage
    {
        public ObservableCollection<PopUpItems> Items { get; set; }
        public PlanesTareasMasViewModel() {
            Items = new ObservableCollection<PopUpItems>();
            // The Ids do not follow position. Here index 0 has Id "2" and index 1 has Id "4".
            Items.Add(new PopUpItems() { Nombre = "Imágenes", Id = "2", IconSource = "galeria.png" });
            Items.Add(new PopUpItems() { Nombre = "Documentos", Id = "4", IconSource = "documentos.png" });
        }
    }
}
