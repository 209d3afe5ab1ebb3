/*
 * Flattened view of one matrix cell that pairs each probability, severity and level id with its
 * name.
 */
using Xamarin.Forms;

namespace ZendaRa.Model.Models
{
    public class ListaMatriz
    {
        public int matrizIdmodelo { get; set; }
        public int matriz_IDMatriz { get; set; }
        public string matrizNombre { get; set; }
        public int matrizIDProbabilidad { get; set; }
        public string matrizProbabilidadNombre { get; set; }
        public int matrizIDSeveridad { get; set; }
        public string matrizSeveridadNombre { get; set; }
        public int matrizIDNivel { get; set; }
        public string matrizNivelNombre { get; set; }
        /// <summary>
        /// The level color is a Xamarin.Forms Color here, not the integer color code that other
        /// records use.
        /// </summary>
        public Color matrizNivelColor { get; set; }
    }
}
