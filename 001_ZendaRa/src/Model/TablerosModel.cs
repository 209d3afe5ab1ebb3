/*
 * Tablero rows nested under data and then a Tableros list. Each row has a model, an id, a parent
 * id, a type, a color text and two count fields.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class TablerosModel
    {
        public string MODELO { get; set; }
        public string ID { get; set; }
        public string NODO { get; set; }
        public string IDPADRE { get; set; }
        public string TIPO { get; set; }
        public string COLORXAM { get; set; }
        /// <summary>
        /// The counts, like the ids, are stored as strings, so any arithmetic needs parsing first.
        /// </summary>
        public string CountCatHijos { get; set; }
        public string CountTableroHijos { get; set; }
    }

    public class TablerosLista
    {
        public List<TablerosModel> Tableros { get; set; }
    }

    public class TablerosData
    {
        public TablerosLista data { get; set; }
    }
}
