/*
 * Models competency rows with id, name, level ids, several integer flags and counts, superior
 * description and id, weight, chosen scale, comments, questionnaire id, level name, colour, five
 * scale labels and a count of scales to show. EvaluacionesCompetenciasEvaluadoRoot wraps the Data
 * object, whose Table list holds the rows.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EvaluacionesCompetenciasEvaluadoModel
    {
        public int NUMROW
        {
            get; set;
        }
        public int IDCOMPETENCIA
        {
            get; set;
        }
        public string NOMBRECOMPETENCIA
        {
            get; set;
        }
        public int IDNIVELCOMP
        {
            get; set;
        }
        public int POREVALUAR
        {
            get; set;
        }
        public string DESCSUPERIOR
        {
            get; set;
        }
        /// <summary>
        /// IDSUPERIOR is a string while the other ids are ints, so comparing it with numeric ids
        /// needs a conversion.
        /// </summary>
        public string IDSUPERIOR
        {
            get; set;
        }
        public int IDNIVEL
        {
            get; set;
        }
        /// <summary>
        /// PESO is text here but a double in the behaviour model, so it must be parsed before any
        /// arithmetic.
        /// </summary>
        public string PESO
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
        public string COMENTARIOS
        {
            get; set;
        }
        public int IDCUESTIONARIO
        {
            get; set;
        }
        public int VALCONDUCTAS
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
        /// These are the same five fixed scale slots as in the behaviour rows.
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

    public class EvaluacionesCompetenciasEvaluadoData
    {
        public List<EvaluacionesCompetenciasEvaluadoModel> Table
        {
            get; set;
        }
    }

    public class EvaluacionesCompetenciasEvaluadoRoot
    {
        public EvaluacionesCompetenciasEvaluadoData data
        {
            get; set;
        }
    }
}
