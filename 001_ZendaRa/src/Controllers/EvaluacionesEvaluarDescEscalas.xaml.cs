/*
 * Displays a competency name and lists the scale values shared statically by whichever evaluation
 * screen opened it.
 */
namespace ZendaRa.Controllers
{
    public partial class EvaluacionesEvaluarDescEscalas
    {
        public EvaluacionesEvaluarDescEscalas(string NombreCompetencia, string Sender)
        {
            InitializeComponent();

            nombreCompetencia.Text = NombreCompetencia;

            // Sender must match exactly; any other value leaves listaEscalas without an
            // ItemsSource.
            if (Equals(Sender, "Comportamientos"))
            {
                listaEscalas.ItemsSource = EvaluacionesEvaluarComportamientos.valoresEscala;
            }
            else if (Equals(Sender, "Evaluaciones"))
            {
                listaEscalas.ItemsSource = EvaluacionesEvaluar.valoresEscala;
            }
        }
    }
}
