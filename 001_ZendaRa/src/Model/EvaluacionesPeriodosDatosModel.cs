/*
 * Models period rows with id, year, start and end dates, timestamp, and a state as both text and
 * number. The Data and Root wrappers are nested inside the model class itself, so outside code
 * names them as EvaluacionesPeriodosDatosModel.EvaluacionesPeriodosRoot.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EvaluacionesPeriodosDatosModel
    {
        public class EvaluacionesPeriodosData
        {
            public List<EvaluacionesPeriodosDatosModel> Table
            {
                get; set;
            }
        }

        public class EvaluacionesPeriodosRoot
        {
            public EvaluacionesPeriodosData data
            {
                get; set;
            }
        }

        public string PERUNION
        {
            get; set;
        }
        public int G087_IDPERIODO
        {
            get; set;
        }
        public int G087_ANNO
        {
            get; set;
        }
        /// <summary>
        /// DateTime is non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime G087_FECHAINICIO
        {
            get; set;
        }
        public DateTime G087_FECHAFIN
        {
            get; set;
        }
        public string G087_TIMESTAMP
        {
            get; set;
        }
        public string ESTADO
        {
            get; set;
        }
        public int ESTADOVAL
        {
            get; set;
        }
    }
}
