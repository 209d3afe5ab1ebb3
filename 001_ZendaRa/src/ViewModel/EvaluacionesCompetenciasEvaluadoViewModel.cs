/*
 * A bindable row of identifiers, texts, scale labels, flags and a list of Syncfusion rating items.
 * Only VerComentarios notifies listeners, and its setter raises PropertyChanged only when the
 * value actually changes. Every other member is a plain auto-property, so changing it after a view
 * has bound to this object does not announce the new value.
 */
using Syncfusion.SfRating.XForms;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class EvaluacionesCompetenciasEvaluadoViewModel : INotifyPropertyChanged
    {
        public int NUMROW { get; set; }
        public int IDCOMPETENCIA { get; set; }
        public string NOMBRECOMPETENCIA { get; set; }
        public int IDNIVELCOMP { get; set; }
        public int POREVALUAR { get; set; }
        public string DESCSUPERIOR { get; set; }
        public string IDSUPERIOR { get; set; }
        public int IDNIVEL { get; set; }       
        public string PESO { get; set; }
        public int TIENEVALOR { get; set; }
        public int ESCALA { get; set; }
        public string COMENTARIOS { get; set; }
        public int IDCUESTIONARIO { get; set; }
        public int VALCONDUCTAS { get; set; }
        public string NIVEL { get; set; }
        public string COLOR { get; set; }
        public string VALORESCALA1 { get; set; }
        public string VALORESCALA2 { get; set; }
        public string VALORESCALA3 { get; set; }
        public string VALORESCALA4 { get; set; }
        public string VALORESCALA5 { get; set; }
        public int ESCALASMOSTRAR { get; set; }
        public string IconSource { get; set; }
        public string ColorHexa { get; set; }
        public bool Habilitado { get; set; }

        public bool VerConductas { get; set; }

        public bool VerCheck { get; set; }

        public string TamañoItemRating { get; set; }


        /// <summary>
        /// Holds SfRatingItem objects. ObservableCollection reports adds and removals itself, but
        /// assigning a new collection raises nothing.
        /// </summary>
        public ObservableCollection<SfRatingItem> listaItemsRating { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private bool vercomentarios;

        public bool VerComentarios
        {
            get { return vercomentarios; }
            set
            {
                // Equal values are skipped, so setting true twice in a row raises the event only
                // once.
                if (vercomentarios != value)
                {
                    vercomentarios = value;
                    this.OnPropertyChanged("VerComentarios");
                }
            }
        }

        /// <summary>
        /// Private, so only VerComentarios raises events here. The null check means nothing happens
        /// while no handler is attached.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
