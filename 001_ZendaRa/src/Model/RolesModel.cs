/*
 * Role rows nested as a root object, then data, then a Table list. Each role has an integer id, a
 * description and annotation text.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class RolesResponsable
    {
        public int RRL_IDROL { get; set; }
        public string RRL_DESCRIPCION { get; set; }
        public string RRL_ANOTACIONES { get; set; }
    }

    public class RolesResponsableData
    {
        public List<RolesResponsable> Table { get; set; }
    }

    public class RolesResponsableRootObject
    {
        public RolesResponsableData data { get; set; }
    }
}
