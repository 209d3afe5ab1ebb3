/*
 * Models evaluator entries with the same Nodo, Padre, Tipo and Nombre fields as CubosModel, plus
 * user id, description, timestamp and IDEVAL. Its Data and Root wrappers are nested in the model
 * class, so they are named through it.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class EvaluacionesporEvaluadorModel
    {
        public class EvaluacionesporEvaluadorData
        {
            public List<EvaluacionesporEvaluadorModel> Table { get; set; }
        }

        public class EvaluacionesporEvaluadorRoot
        {
            public EvaluacionesporEvaluadorData data { get; set; }
        }

        /// <summary>
        /// Nodo and Padre are strings while IDEVAL is an int.
        /// </summary>
        public string Nodo
        {
            get; set;
        }
        public string Padre
        {
            get; set;
        }
        public int Tipo
        {
            get; set;
        }
        public string Nombre
        {
            get; set;
        }
        public string IDUsuario
        {
            get; set;
        }
        public string Descripcion
        {
            get; set;
        }
        public string DTIMESTAMP
        {
            get; set;
        }
        public int IDEVAL
        {
            get; set;
        }

    }
}
