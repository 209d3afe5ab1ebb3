using System.Collections.Generic;

namespace ZendaRa.Model
{
    /// <summary>
    /// The list must be named Table to match the reply's JSON key.
    /// </summary>
    public class CubosLista
    {
        public List<CubosModel> Table
        {
            get; set;
        }
    }

    /// <summary>
    /// Root of the reply, read from its data key.
    /// </summary>
    public class CubosRoot
    {
        public CubosLista data
        {
            get; set;
        }
    }
}
