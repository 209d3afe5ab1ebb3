/*
 * Models behaviour rows: each has an id, name, level id and weight, a value flag, the chosen
 * scale, level name, colour, up to five scale labels and a count of scales to show.
 * EvaluacionesCompetenciasEvaluadoComportamientosRoot wraps the Data object, which keeps the rows
 * in Table.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EvaluacionesCompetenciasEvaluadoComportamientosModel
    {
        public int NUMROW
        {
            get; set;
        }
        public int IDCONDUCTA
        {
            get; set;
        }
        public string NOMBRECONDUCTA
        {
            get; set;
        }
        public int G117_IDNIVEL
        {
            get; set;
        }
        /// <summary>
        /// Weight is a double here, while the competency model keeps PESO as a string.
        /// </summary>
        public double G117_PESO
        {
            get; set;
        }
        public int TIENEVALOR
        {
            get; set;
        }
        public int ESCALA
        {
            get; set;
        }
        public string NIVEL
        {
            get; set;
        }
        public string COLOR
        {
            get; set;
        }
        /// <summary>
        /// Scale labels sit in five fixed properties, so a sixth scale needs a new property rather
        /// than another list entry.
        /// </summary>
        public string VALORESCALA1
        {
            get; set;
        }
        public string VALORESCALA2
        {
            get; set;
        }
        public string VALORESCALA3
        {
            get; set;
        }
        public string VALORESCALA4
        {
            get; set;
        }
        public string VALORESCALA5
        {
            get; set;
        }
        public int ESCALASMOSTRAR
        {
            get; set;
        }
    }

    public class EvaluacionesCompetenciasEvaluadoComportamientosData
    {
        public List<EvaluacionesCompetenciasEvaluadoComportamientosModel> Table
        {
            get; set;
        }
    }

    public class EvaluacionesCompetenciasEvaluadoComportamientosRoot
    {
        public EvaluacionesCompetenciasEvaluadoComportamientosData data
        {
            get; set;
        }
    }
}
