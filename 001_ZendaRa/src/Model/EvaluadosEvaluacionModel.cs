/*
 * Models evaluated people with id, questionnaire id and name, person name, position id, picture
 * and observations, plus five integer fields: AUTOEVAL, COLEGAS, CLIENTES, COLABORADORES and
 * JEFES. EvaluadosEvaluacionModelRoot wraps the Data object, which holds the rows in Table.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EvaluadosEvaluacionModel
    {
        public int IDEVALUADO
        {
            get;
            set;
        }
        public int IDCUESTIONARIO
        {
            get;
            set;
        }
        public string NOMBRECUESTIONARIO
        {
            get;
            set;
        }
        public string NOMBRE
        {
            get;
            set;
        }
        public int IDPUESTO
        {
            get;
            set;
        }
        /// <summary>
        /// Picture is plain text; turning it into an image is left to the view.
        /// </summary>
        public string Picture
        {
            get; set;
        }
        /// <summary>
        /// These five counters are ints and read 0 when unset.
        /// </summary>
        public int AUTOEVAL
        {
            get; set;
        }
        public int COLEGAS
        {
            get; set;
        }
        public int CLIENTES
        {
            get; set;
        }
        public int COLABORADORES
        {
            get; set;
        }
        public int JEFES
        {
            get; set;
        }
        public string OBSERVACIONES
        {
            get; set;
        }
    }

    public class EvaluadosEvaluacionModelData
    {
        public List<EvaluadosEvaluacionModel> Table
        {
            get; set;
        }
    }

    public class EvaluadosEvaluacionModelRoot
    {
        public EvaluadosEvaluacionModelData data
        {
            get; set;
        }
    }
}
