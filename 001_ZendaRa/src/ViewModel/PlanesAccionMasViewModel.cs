/*
 * The constructor fills Items with two fixed menu entries. Apart from its ContentPage base, the
 * class only exposes that list.
 */
using Xamarin.Forms;
using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class PlanesAccionMasViewModel : ContentPage
    {
        public ObservableCollection<PopUpItems> Items { get; set; }
        public PlanesAccionMasViewModel() {
            Items = new ObservableCollection<PopUpItems>();
            // Id values are strings, not positions. The first entry sits at index 0 but has Id
            // "2".
            Items.Add(new PopUpItems() { Nombre = "Imágenes", Id= "2", IconSource = "galeria.png"});
            Items.Add(new PopUpItems() { Nombre = "Objetos Relacionados", Id = "3", IconSource = "objetos_relacionados.png" });
        }
    }
}
