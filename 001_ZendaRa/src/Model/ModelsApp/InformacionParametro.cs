/*
 * Broad app-side record made only of auto-properties, with no constructor. A new instance starts
 * with zero ids, zero decimals, null strings and a default Color until the caller sets each field
 * it needs.
 */
using System;

using Xamarin.Forms;

namespace ZendaRa.Model.ModelsApp
{
    public class InformacionParametro
    {
        public int IDModelo { get; set; }
        public String NombreModelo { get; set; }
        public int IDObjetivo { get; set; }
        public string NombreObjetivo { get; set; }
        /// <summary>
        /// Porcentaje and PorcentajeObjetivo are strings, while Peso and Avance are decimals.
        /// Callers must use the CuantifiacionRiesgo spelling exactly as it is written.
        /// </summary>
        public String Porcentaje { get; set; }
        public String PorcentajeObjetivo { get; set; }
        public String NombreObjeto { get; set; }
        public string Relacion { get; set; }
        public string TipoObjeto { get; set; }
        public Color Color { get; set; }
        public decimal Peso { get; set; }
        public decimal Avance { get; set; }
        public int IdProbabilidad { get; set; }
        public int IdSeveridad { get; set; }
        public string TituloMatriz { get; set; }
        public int CuantifiacionRiesgo { get; set; }
        public string CuantifiacionRiesgoName { get; set; }
        public string Encabezado { get; set; }
        public string EncabezadoProbabilidad { get; set; }
        public string EncabezadoSeveridad { get; set; }
        public string Modelo { get; set; }
        public int IDRiesgo { get; set; }
        public string  NombreRiesgo { get; set; }
        public string IDRiesgoUsuario { get; set; }
    }
}
