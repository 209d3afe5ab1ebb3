/*
 * Models evaluation periods with year, name, state text and number, four dates, description,
 * timestamp, an evaluation flag and a key. EvaluacionesPeriodosEvaluacionRoot wraps the Data
 * object, which holds the rows in Table; unlike EvaluacionesPeriodosDatosModel, these wrappers are
 * top-level classes.
 */
using System;
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EvaluacionesPeriodosEvaluacionModel
    {
        public int PERIODO
        {
            get; set;
        }
        public int ANNO
        {
            get; set;
        }
        public string NOMBRE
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
        /// <summary>
        /// All four dates are non-nullable DateTime, so a missing date becomes DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime FECHAINICIAL
        {
            get; set;
        }
        public DateTime FECHAFINAL
        {
            get; set;
        }
        public DateTime FECHAAPERTURA
        {
            get; set;
        }
        public DateTime FECHACIERRE
        {
            get; set;
        }
        public string DESCRIP
        {
            get; set;
        }
        public string DTIMESTAMP
        {
            get; set;
        }
        /// <summary>
        /// TIENEEVAL is an int, not a bool.
        /// </summary>
        public int TIENEEVAL
        {
            get; set;
        }
        public string LLAVE
        {
            get; set;
        }
    }

    public class EvaluacionesPeriodosEvaluacionData
    {
        public List<EvaluacionesPeriodosEvaluacionModel> Table
        {
            get; set;
        }
    }

    public class EvaluacionesPeriodosEvaluacionRoot
    {
        public EvaluacionesPeriodosEvaluacionData data
        {
            get; set;
        }
    }
}
