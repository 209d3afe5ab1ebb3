using System.Collections.Generic;

namespace ZendaRa.Model
{
    /// <summary>
    /// Nodo del árbol de cubos: Tipo 0 es carpeta y 1 es cubo; Padre "C0" marca la raíz.
    /// </summary>
    public class CubosModel
    {
        public string Nodo
        {
            get; set;
        }
        public string Padre
        {
            get; set;
        }
        public string Nombre
        {
            get; set;
        }
        public int Tipo
        {
            get; set;
        }
    }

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
