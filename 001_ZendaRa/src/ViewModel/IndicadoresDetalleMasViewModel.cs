using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class IndicadoresDetalleMasViewModel
    {
        public ObservableCollection<PopUpItems> Items { get; set; }

        public IndicadoresDetalleMasViewModel()
        {
            // Fixed action menu. Ids are the strings "1" to "5" and are compared as text.
            // ObjetivosDetalleMasViewModel builds the same five entries, then Geolocalización.
            Items = new ObservableCollection<Model.PopUpItems>
            {
                new Model.PopUpItems { Nombre = "Presupuestos", Id = "1", IconSource = "presupuesto.png" },
                new Model.PopUpItems { Nombre = "Imágenes", Id = "2", IconSource = "galeria.png" },
                new Model.PopUpItems { Nombre = "Objetos Relacionados", Id = "3", IconSource = "objetos_relacionados.png" },
                new Model.PopUpItems { Nombre = "Documentos", Id = "4", IconSource = "documentos.png" },
                new Model.PopUpItems { Nombre = "Cubos", Id = "5", IconSource = "cubos.png" }
            };
        }
    }
}
