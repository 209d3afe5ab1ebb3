/*
 * A flat record pairing a period with its comment text, colour and icon.
 */
namespace ZendaRa.ViewModel
{
    public class ResponsablesFichaMisCompetenciasPeriodosComentariosViewModel
    {
        public string PERIODO { get; set; }
        public int G088_IDPERIODO { get; set; }
        public int G088_ANNO { get; set; }
        public string COMENTARIOS { get; set; }
        public string ColorHexa { get; set; }
        public string IconSource { get; set; }
    }
}
