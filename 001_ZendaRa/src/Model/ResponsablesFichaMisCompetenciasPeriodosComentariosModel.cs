/*
 * Period comment rows, nested as a root object, then data, then a Table list. Each row carries a
 * period label, an integer period id, a year and the comment text.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    public class ResponsablesFichaMisCompetenciasPeriodosComentariosModel
    {
        public string PERIODO { get; set; }
        public int G088_IDPERIODO { get; set; }
        public int G088_ANNO { get; set; }
        public string COMENTARIOS { get; set; }
    }

    public class ResponsablesFichaMisCompetenciasPeriodosComentariosModelData
    {
        public List<ResponsablesFichaMisCompetenciasPeriodosComentariosModel> Table { get; set; }
    }

    /// <summary>
    /// Top of the nesting; a null data or Table means no rows came back.
    /// </summary>
    public class ResponsablesFichaMisCompetenciasPeriodosComentariosModelRootObject
    {
        public ResponsablesFichaMisCompetenciasPeriodosComentariosModelData data { get; set; }
    }
}
