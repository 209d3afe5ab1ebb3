/*
 * The constructor fills Items with seven fixed menu entries, each with a display name, a string Id
 * and an icon file name.
 */
using Xamarin.Forms;
using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class PopUpItemsViewModel
    {
        /// <summary>
        /// As an ObservableCollection, Items notifies bound views when entries are added or removed
        /// after construction.
        /// </summary>
        public ObservableCollection<PopUpItems> Items { get; set; }
        public PopUpItemsViewModel() {
            Items = new ObservableCollection<PopUpItems>();
            // Here the Ids run from "1" to "7" in insertion order, so Id equals index plus one.
            // For example, "Reportes" is at index 5 with Id "6".
            Items.Add(new PopUpItems() { Nombre = "Objetos", Id= "1", IconSource = "objetivo.png"});
            Items.Add(new PopUpItems() { Nombre = "Indicadores", Id = "2", IconSource = "indicadores.png" });
            Items.Add(new PopUpItems() { Nombre = "Planes de Acción", Id = "3", IconSource = "planes.png" });
            Items.Add(new PopUpItems() { Nombre = "Presupuestos", Id = "4", IconSource = "presupuesto.png" });
            Items.Add(new PopUpItems() { Nombre = "Tableros Gerenciales", Id = "5", IconSource = "dashboard.png" });
            Items.Add(new PopUpItems() { Nombre = "Reportes", Id = "6", IconSource = "reportes.png" });
            Items.Add(new PopUpItems() { Nombre = "Panel de Responsable", Id = "7", IconSource = "responsable.png" });
        }
    }
}
