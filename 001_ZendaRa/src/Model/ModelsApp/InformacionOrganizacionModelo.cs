/*
 * Organization data for one node on the app side. Every property has a public setter backed by a
 * private field, and one constructor sets all of them at once.
 */
using Xamarin.Forms;

namespace ZendaRa.Model.ModelsApp
{
    public class InformacionOrganizacionModelo
    {
        private int nodoID;
        private int nodoPadreID;
        private int nivelID;
        private string nodo;
        private Color color;
        private string peso;
        private string porcentaje;

        public int NodoID { get => nodoID; set => nodoID = value; }
        public int NodoPadreID { get => nodoPadreID; set => nodoPadreID = value; }
        public int NivelID { get => nivelID; set => nivelID = value; }
        public string Nodo { get => nodo; set => nodo = value; }
        public Color Color { get => color; set => color = value; }
        public string Peso { get => peso; set => peso = value; }
        public string Porcentaje { get => porcentaje; set => porcentaje = value; }

        /// <summary>
        /// Peso and Porcentaje arrive as strings and Color arrives as a Xamarin.Forms Color. Any
        /// numeric formatting or color conversion therefore has to happen before this constructor
        /// is called.
        /// </summary>
        public InformacionOrganizacionModelo(int nodoid, int nodopadreid, int nivelid, string nodo, Color color, string peso, string porcentaje)
        {
            NodoID = nodoid;
            NodoPadreID = nodopadreid;
            NivelID = nivelid;
            Nodo = nodo;
            Color = color;
            Peso = peso;
            Porcentaje = porcentaje;
        }
    }
}
