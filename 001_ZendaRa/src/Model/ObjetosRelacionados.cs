/*
 * Declares the shapes of a related-items payload. ObjetosRelacionadosModelRoot holds data, an
 * ObjetosRelacionadosModelData with one typed list per kind (Objetos, Indicadores, Presupuestos,
 * Planes, Riesgos and Procesos) plus an untyped Eventos list. Every row class shares
 * DIRECCIONRELACION, NOMBRE_MODELO, NOMBRE_OBJETO, DESCRIPCION, IDUSUARIO and the five
 * IDMODELO/IDREFERENCIA id columns, and adds kind-specific columns such as COLOR, COLORHEXA and
 * PORCENTAJE or the three _ABSOLUTO values. Nothing carries a JSON attribute, so the property
 * names themselves are the keys matched.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    #region ObjetosRelacionados
    /// <summary>
    /// Only this class adds IDUSUARIO_OBJETO beyond the shared columns.
    /// </summary>
    public class ObjetosRelacionadosModel
    {
        /// <summary>
        /// DIRECCIONRELACION is an int in every row class, while ItemsArbolSync.DireccionRelacion
        /// is a string, so copying it across needs a conversion.
        /// </summary>
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        public string DESCRIPCION { get; set; }
        public int COLOR { get; set; }
        public string COLORHEXA { get; set; }
        public double PORCENTAJE { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
        public string IDUSUARIO_OBJETO { get; set; }
    }

    #endregion

    #region IndicadoresRelacionados
    public class IndicadoresRelacionados
    {
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        public string DESCRIPCION { get; set; }
        public int COLOR { get; set; }
        public string COLORHEXA { get; set; }
        public double PORCENTAJE { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
    }

    #endregion

    #region PresupuestosRelacionados
    public class PresupuestosRelacionados
    {
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        /// <summary>
        /// COLOR is a double in this class but an int in the objeto, indicador and plan classes, so
        /// shared code cannot handle the column with a single type.
        /// </summary>
        public double COLOR { get; set; }
        public string COLORHEXA { get; set; }
        public double PORCENTAJE { get; set; }
        public string DESCRIPCION { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
    }


    #endregion

    #region PlanesRelacionados
    public class PlanesRelacionados
    {
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        public int COLOR { get; set; }
        public string COLORHEXA { get; set; }
        public double PORCENTAJE { get; set; }
        public string DESCRIPCION { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
    }

    #endregion

    #region RiesgosRelacionados
    public class RiesgosRelacionados
    {
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        /// <summary>
        /// The three _ABSOLUTO values are doubles here, whereas ItemsArbolSync keeps
        /// ProbabilidadAbsoluto, SeveridadAbsoluto and RiesgoAbsoluto as strings, so copying them
        /// needs a conversion.
        /// </summary>
        public double PROBABILIDAD_ABSOLUTO { get; set; }
        public double SEVERIDAD_ABSOLUTO { get; set; }
        public double RIESGO_ABSOLUTO { get; set; }
        public string DESCRIPCION { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
    }

    #endregion

    #region ProcesosRelacionados
    /// <summary>
    /// The slimmest row class: it has only the shared columns, with no color or percentage.
    /// </summary>
    public class ProcesosRelacionados
    {
        public int DIRECCIONRELACION { get; set; }
        public string NOMBRE_MODELO { get; set; }
        public string NOMBRE_OBJETO { get; set; }
        public string DESCRIPCION { get; set; }
        public string IDUSUARIO { get; set; }
        public int IDMODELO { get; set; }
        public int IDREFERENCIA { get; set; }
        public int IDMODELO_VINCULADO { get; set; }
        public int IDREFERENCIA_VINCULADO { get; set; }
        public int IDTIPO_VINCULADO { get; set; }
    }
    #endregion

    public class ObjetosRelacionadosModelData
    {
        public List<ObjetosRelacionadosModel> Objetos { get; set; }
        public List<IndicadoresRelacionados> Indicadores { get; set; }
        public List<PresupuestosRelacionados> Presupuestos { get; set; }
        public List<PlanesRelacionados> Planes { get; set; }
        public List<RiesgosRelacionados> Riesgos { get; set; }
        public List<ProcesosRelacionados> Procesos { get; set; }
        /// <summary>
        /// Eventos is a List&lt;object&gt;, so its items keep whatever runtime form the
        /// deserializer produces and must be inspected before use.
        /// </summary>
        public List<object> Eventos { get; set; }

    }

    public class ObjetosRelacionadosModelRoot
    {
        /// <summary>
        /// If the payload lacks a data key this property stays null, so every list access needs a
        /// null check on it first.
        /// </summary>
        public ObjetosRelacionadosModelData data { get; set; }
    }
}
