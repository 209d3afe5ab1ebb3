/*
 * Detailed record for one objective. It has the same id, name, color, percentage and weight fields
 * as Objetivos, plus its Modelo list and fourteen Relaciones lists.
 */
using System.Collections.Generic;

namespace ZendaRa.Model.Models
{
    public class ObjetivoPorID
    {
        public IList<Modelo> modelo { get; set; }
        public int objIdmodelo { get; set; }
        public int objIdobjetivo { get; set; }
        public string objNombre { get; set; }
        public int objColor { get; set; }
        public double objPorcentaje { get; set; }
        public double objPeso { get; set; }
        /// <summary>
        /// Each related kind gets two separate lists, one ending in _1 and one ending in _2. The
        /// kinds are EventoPrincipal, Indicador, Objetivo, Plan, Procesos, Riesgo and Presupuesto,
        /// which makes fourteen lists. Any list that is not set stays null.
        /// </summary>
        public IList<Relaciones> relacion_EventoPrincipal_1 { get; set; }
        public IList<Relaciones> relacion_EventoPrincipal_2 { get; set; }
        public IList<Relaciones> relacion_Indicador_1 { get; set; }
        public IList<Relaciones> relacion_Indicador_2 { get; set; }
        public IList<Relaciones> relacion_Objetivo_1 { get; set; }
        public IList<Relaciones> relacion_Objetivo_2 { get; set; }
        public IList<Relaciones> relacion_Plan_1 { get; set; }
        public IList<Relaciones> relacion_Plan_2 { get; set; }
        public IList<Relaciones> relacion_Procesos_1 { get; set; }
        public IList<Relaciones> relacion_Procesos_2 { get; set; }
        public IList<Relaciones> relacion_Riesgo_1 { get; set; }
        public IList<Relaciones> relacion_Riesgo_2 { get; set; }
        public IList<Relaciones> relacion_Presupuesto_1 { get; set; }
        public IList<Relaciones> relacion_Presupuesto_2 { get; set; }
    }
}
