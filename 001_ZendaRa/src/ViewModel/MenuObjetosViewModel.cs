/*
 * Builds a fixed eleven-entry pop-up menu of names, Ids and icon file names when the object is
 * constructed. The class raises no PropertyChanged, so replacing the list after binding is not
 * announced.
 */
using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class MenuObjetosViewModel
    {
        /// <summary>
        /// Each new instance gets its own collection. Items added later are reported through
        /// ObservableCollection's CollectionChanged.
        /// </summary>
        public ObservableCollection<PopUpItems> Items { get; set; }

        /// <summary>
        /// Icon names are file names such as "cubos.png"; this class does not check that the files
        /// exist.
        /// </summary>
        public MenuObjetosViewModel()
        {
            // Ids run "0" to "10" in list order, so each Id equals the item's index. Inserting an
            // entry breaks that match for every later item.
            Items = new ObservableCollection<PopUpItems>
            {
                new PopUpItems { Nombre = "Organizaciones y Modelos", Id = "0", IconSource = "Organizaciones.png" },
                new PopUpItems { Nombre = "Objetos", Id = "1", IconSource = "objetivo.png" },
                new PopUpItems { Nombre = "Indicadores", Id = "2", IconSource = "indicadores.png" },
                new PopUpItems { Nombre = "Planes de Acción", Id = "3", IconSource = "planes.png" },
                new PopUpItems { Nombre = "Presupuestos", Id = "4", IconSource = "presupuesto.png" },
                new PopUpItems { Nombre = "Tableros Gerenciales", Id = "5", IconSource = "dashboard.png" },
                new PopUpItems { Nombre = "Reportes", Id = "6", IconSource = "reportes.png" },
                new PopUpItems { Nombre = "Panel de Responsable", Id = "7", IconSource = "responsable.png" },
                new PopUpItems { Nombre = "Mis Pendientes", Id = "8", IconSource = "todo.png" },
                new PopUpItems { Nombre = "Cubos", Id = "9", IconSource = "cubos.png" },
                new PopUpItems { Nombre = "Matriz de Riesgo", Id = "10", IconSource = "riesgos.png" }
            };
        }
    }
}
