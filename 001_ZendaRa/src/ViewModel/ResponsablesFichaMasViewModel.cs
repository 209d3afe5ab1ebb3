/*
 * The constructor builds five fixed menu entries. Only the first entry's badge text and visibility
 * come from two static properties. The other entries always get "0" and a hidden badge.
 */
using Xamarin.Forms;
using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class ResponsablesFichaMasViewModel
    {
        public ObservableCollection<PopUpItems> Items { get; set; }
        /// <summary>
        /// Because these are static, every instance shares one value. They are read only inside the
        /// constructor, so they must be set before an instance is created, and later changes do not
        /// update Items that already exist.
        /// </summary>
        public static int TareasAtrasadas { get; set; }
        public static bool VerBadgeTareas { get; set; }
        public ResponsablesFichaMasViewModel() {
            Items = new ObservableCollection<PopUpItems>();
            // Valor holds the count as text. For example, TareasAtrasadas = 4 gives "4", and the
            // default 0 gives "0".
            Items.Add(new PopUpItems() { Nombre = "Tareas", Id = "1", IconSource = "tareas.png", Valor = TareasAtrasadas.ToString(), VerBadge = VerBadgeTareas});
            Items.Add(new PopUpItems() { Nombre = "Tableros", Id = "2", IconSource = "dashboard.png", Valor = "0", VerBadge = false });
            Items.Add(new PopUpItems() { Nombre = "Reportes", Id = "3", IconSource = "reportes.png", Valor = "0", VerBadge = false });
            Items.Add(new PopUpItems() { Nombre = "Agenda", Id = "4", IconSource = "periodos.png", Valor = "0", VerBadge = false });
            Items.Add(new PopUpItems() { Nombre = "Evaluaciones", Id = "5", IconSource = "evaluacioncompleta.png", Valor = "0", VerBadge = false });
        }
    }
}
