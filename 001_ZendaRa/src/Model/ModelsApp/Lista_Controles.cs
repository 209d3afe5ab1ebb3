/*
 * App-side row for one control: name, user id, decimal effectiveness, a Xamarin.Forms semaphore
 * Color, state and evaluation as text, and model and control ids. The class does not implement
 * INotifyPropertyChanged, so bindings do not see edits made after the row is shown.
 */
namespace ZendaRa.Model.ModelsApp
{
    public class Lista_Controles
    {
        private string nombreControl;
        private string idUsuarioControl;
        private decimal efectividadControl;
        private Xamarin.Forms.Color semaforoColor;
        private string estadoControl;
        private string evaluacionControl;
        private int idmodelo;
        private int idcontrol;

        public string NombreControl { get => nombreControl; set => nombreControl = value; }
        public string IDUsuarioControl { get => idUsuarioControl; set => idUsuarioControl = value; }
        public decimal EfectividadControl { get => efectividadControl; set => efectividadControl = value; }
        public Xamarin.Forms.Color SemaforoColor { get => semaforoColor; set => semaforoColor = value; }
        /// <summary>
        /// State and evaluation are strings here, whereas Control stores them as integers. The
        /// conversion to text has to happen before construction.
        /// </summary>
        public string EstadoControl { get => estadoControl; set => estadoControl = value; }
        public string EvaluacionControl { get => evaluacionControl; set => evaluacionControl = value; }
        public int IDModelo { get => idmodelo; set => idmodelo = value; }
        public int IDControl { get => idcontrol; set => idcontrol = value; }

        /// <summary>
        /// The colorcontrol argument sets SemaforoColor. Each of the other seven arguments sets the
        /// property with the matching name, in order.
        /// </summary>
        public Lista_Controles(string nombrecontrol, string idusuariocontrol, decimal efectividadcontrol, Xamarin.Forms.Color colorcontrol, string estadocontrol, string evaluacioncontrol, int idmodelo, int idcontrol)
        {
            this.NombreControl = nombrecontrol;
            this.IDUsuarioControl = idusuariocontrol;
            this.EfectividadControl = efectividadcontrol;
            this.SemaforoColor = colorcontrol;
            this.EstadoControl = estadocontrol;
            this.EvaluacionControl = evaluacioncontrol;
            this.IDModelo = idmodelo;
            this.IDControl = idcontrol;
        }
    }
}
