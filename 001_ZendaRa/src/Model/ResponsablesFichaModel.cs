/*
 * Rows for a responsible person's card, nested as a root object, then data, then a Responsables
 * list. Every field is a string, the ids included.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class ResponsablesFichaModel
    {
        public string ID { get; set; }
        public string Identificacion { get; set; }
        public string Nombre { get; set; }
        public string Imagen { get; set; }
        public string Puesto { get; set; }
        public string IdPuesto { get; set; }
        public string Dependencia { get; set; }
    }

    public class ResponsablesFichaData
    {
        public List<ResponsablesFichaModel> Responsables { get; set; }
    }

    /// <summary>
    /// Outer wrapper; its data property must be non-null before the Responsables list can be
    /// reached.
    /// </summary>
    public class ResponsablesFichaRootObject
    {
        public ResponsablesFichaData data { get; set; }
    }
}
