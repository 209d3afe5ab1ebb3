/*
 * Builds a four-entry pop-up menu whose first entry depends on the TipoMenu text.
 * "SeleccionDeshabilitado" starts with Seleccionar, Id "0", and "SeleccionHabilitado" starts with
 * Cancelar selección, Id "4". The other three entries and their Ids "1" to "3" are the same in
 * both menus.
 */
using ZendaRa.Model;
using System.Collections.ObjectModel;

namespace ZendaRa.ViewModel
{
    public class MenuImagenesViewModel
    {
        public ObservableCollection<PopUpItems> Items { get; set; }

        public MenuImagenesViewModel(string TipoMenu)
        {
            Items = new ObservableCollection<Model.PopUpItems>();
            // The comparison is exact and case-sensitive. Any other string, including null, leaves
            // Items empty but not null.
            if (TipoMenu == "SeleccionDeshabilitado")
            {
                Items.Add(new Model.PopUpItems { Nombre = "Seleccionar", Id = "0", IconSource = "Selected.png" });
                Items.Add(new Model.PopUpItems { Nombre = "Tomar foto", Id = "1", IconSource = "camara.png" });
                Items.Add(new Model.PopUpItems { Nombre = "Cargar foto", Id = "2", IconSource = "galeria.png" });
                Items.Add(new Model.PopUpItems { Nombre = "Mostrar mapa", Id = "3", IconSource = "mapa.png" });
            }
            else if (TipoMenu == "SeleccionHabilitado")
            {
                Items.Add(new Model.PopUpItems { Nombre = "Cancelar selección", Id = "4", IconSource = "Unselect.png" });
                Items.Add(new Model.PopUpItems { Nombre = "Tomar foto", Id = "1", IconSource = "camara.png" });
                Items.Add(new Model.PopUpItems { Nombre = "Cargar foto", Id = "2", IconSource = "galeria.png" });
                Items.Add(new Model.PopUpItems { Nombre = "Mostrar mapa", Id = "3", IconSource = "mapa.png" });
            }
        }
    }
}
