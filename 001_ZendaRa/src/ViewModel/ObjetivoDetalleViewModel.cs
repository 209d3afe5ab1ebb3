/*
 * Plain holder with no change notification. CUMPLIMIENTO is a double while PESO is a string.
 * Indicadores, Planes, Presupuestos, Responsables and CamposAdicionales are ints that default to 0
 * when unset.
 */
using System;

namespace ZendaRa.ViewModel
{
    public class ObjetivoDetalleViewModel
    {
        public String ObjIdModelo { get; set; }
        public String OBJETIVO { get; set; }
        public Double CUMPLIMIENTO { get; set; }
        public String PESO { get; set; }
        public String ColorHexa { get; set; }
        public String ESTADO { get; set; }
        public string PERSPECTIVA { get; set; }
        public int Indicadores { get; set; }
        public int Planes { get; set; }
        public int Presupuestos { get; set; }
        public int Responsables { get; set; }
        public int CamposAdicionales { get; set; }
        public string Timestamp { get; set; }
        public string Descripcion { get; set; }
    }
}
