/*
 * Builds a fixed six-entry pop-up menu at construction. Each entry pairs a display name, a text Id
 * from "1" to "6" and an icon file name.
 */
using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class ObjetivosDetalleMasViewModel
    {
        /// <summary>
        /// Each instance gets a fresh collection. The class raises no PropertyChanged, so assigning
        /// a new Items is not announced to bindings.
        /// </summary>
        public ObservableCollection<PopUpItems> Items { get; set; }

        public ObjetivosDetalleMasViewModel()
        {
            // The five entries and Ids of IndicadoresDetalleMasViewModel, then Geolocalización.
            Items = new ObservableCollection<Model.PopUpItems>
            {
                new Model.PopUpItems { Nombre = "Presupuestos", Id = "1", IconSource = "presupuesto.png" },
                new Model.PopUpItems { Nombre = "Imágenes", Id = "2", IconSource = "galeria.png" },
                new Model.PopUpItems { Nombre = "Objetos Relacionados", Id = "3", IconSource = "objetos_relacionados.png" },
                new Model.PopUpItems { Nombre = "Documentos", Id = "4", IconSource = "documentos.png" },
                new Model.PopUpItems { Nombre = "Cubos", Id = "5", IconSource = "cubos.png" },
                new Model.PopUpItems { Nombre = "Geolocalización", Id = "6", IconSource = "mapa.png" }
            };
        }
    }
}
