/*
 * A bindable item whose ImageSource can be replaced after display. Its setter raises
 * PropertyChanged, so a bound image refreshes when a new source is assigned later. All other
 * members are plain auto-properties, and changes to them are not announced.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class EvaluadosEvaluacionViewModel : INotifyPropertyChanged
    {
        private ImageSource imageSource;

        public string IDEVALUADO { get; set; }
        public int IDCUESTIONARIO { get; set; }
        public string NOMBRECUESTIONARIO { get; set; }
        public string NOMBRE { get; set; }
        public string Puesto { get; set; }
        public string Dependencia { get; set; }
        public int IDPUESTO { get; set; }
        public int AUTOEVAL { get; set; }
        public int COLEGAS { get; set; }
        public int CLIENTES { get; set; }
        public int COLABORADORES { get; set; }
        public int JEFES { get; set; }
        public string ColorEvaluado { get; set; }
        /// <summary>
        /// The event is raised on every assignment, even when the same source is assigned again.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return imageSource;
            }

            set
            {
                imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so callers can announce a change to any named member. Nothing happens while no
        /// handler is attached.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
