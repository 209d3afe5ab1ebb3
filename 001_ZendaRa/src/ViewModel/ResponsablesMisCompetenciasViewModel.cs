/*
 * Row model for competency data. Most properties are plain auto-properties, so a bound view does
 * not see later changes to them. Only the five COLORESCALA properties, the five VALORESCALA
 * properties and ESCALASMOSTRAR raise PropertyChanged, and each does so only when the new value
 * differs from the stored one. Each of these eleven wraps a private backing property of similar
 * name.
 */
using System.ComponentModel;

namespace ZendaRa.ViewModel
{
    public class ResponsablesMisCompetenciasViewModel:INotifyPropertyChanged
    {
        /// <summary>
        /// Plain auto-properties from here down to NombreCompRecortado raise no notification, so a
        /// view shows their values as they were when it last read them.
        /// </summary>
        public int G088_IDMODELO { get; set; }
        public string NOMBRECOMP { get; set; }
        public string DESCCOMP { get; set; }
        public int G010_MOSTRAREVALUACION { get; set; }
        public int PESO { get; set; }
        public int G088_IDFUNCIONARIO { get; set; }
        public int G088_IDCOMPETENCIA { get; set; }
        public double PROMVALORESCALA { get; set; }
        public double CUMP_PROMESCALA { get; set; }
        public string PERIODOS { get; set; }
        public double ULTIMAVALORESCALA { get; set; }
        public double VALOREVALUACIONESCALA { get; set; }
        public double ULTCUMP_PROMESCALA { get; set; }
        public double VALORCUMP_PROMESCALA { get; set; }
        public string MODELONAME { get; set; }
        public double EscalaMeta { get; set; }
        public int CompetDelPuesto { get; set; }
        public double Brecha { get; set; }
        public string ColorHexa { get; set; }
        public string IconSource { get; set; }
        public string IconoGrupo { get; set; }
        public string IconoSubGrupo { get; set; }
        public double ValorEncabezado { get; set; }
        public string NombreCompRecortado { get; set; }

        /// <summary>
        /// Private backing properties for the COLORESCALA properties; writing to them directly
        /// stores the value without raising PropertyChanged.
        /// </summary>
        private string ColorEscala1 { get; set; }
        private string ColorEscala2 { get; set; }
        private string ColorEscala3 { get; set; }
        private string ColorEscala4 { get; set; }
        private string ColorEscala5 { get; set; }

        /// <summary>
        /// The != check is ordinal string equality, so assigning the same text, or null over null,
        /// raises nothing. The value is stored before the event fires, so handlers read the new
        /// value.
        /// </summary>
        public string COLORESCALA1 { get => ColorEscala1; set { if (ColorEscala1 != value) { ColorEscala1 = value; OnPropertyChanged("COLORESCALA1"); } } }
        public string COLORESCALA2 { get => ColorEscala2; set { if (ColorEscala2 != value) { ColorEscala2 = value; OnPropertyChanged("COLORESCALA2"); } } }
        public string COLORESCALA3 { get => ColorEscala3; set { if(ColorEscala3 != value) { ColorEscala3 = value; OnPropertyChanged("COLORESCALA3"); } } }
        public string COLORESCALA4 { get => ColorEscala4; set { if(ColorEscala4 != value) { ColorEscala4 = value; OnPropertyChanged("COLORESCALA4"); } } }
        public string COLORESCALA5 { get => ColorEscala5; set { if(ColorEscala5 != value) { ColorEscala5 = value; OnPropertyChanged("COLORESCALA5"); } } }

        /// <summary>
        /// Backing store for the VALORESCALA properties, held as strings rather than numbers.
        /// </summary>
        private string ValorEscala1 { get; set; }
        private string ValorEscala2 { get; set; }
        private string ValorEscala3 { get; set; }
        private string ValorEscala4 { get; set; }
        private string ValorEscala5 { get; set; }
        
        /// <summary>
        /// The event name is a string literal that must match the property name exactly. If the
        /// property is renamed and the literal is not, bound views stop refreshing.
        /// </summary>
        public string VALORESCALA1 { get => ValorEscala1; set { if(ValorEscala1 != value) { ValorEscala1 = value; OnPropertyChanged("VALORESCALA1"); } } }
        public string VALORESCALA2 { get => ValorEscala2; set { if(ValorEscala2 != value) { ValorEscala2 = value; OnPropertyChanged("VALORESCALA2"); } } }
        public string VALORESCALA3 { get => ValorEscala3; set { if(ValorEscala3 != value) { ValorEscala3 = value; OnPropertyChanged("VALORESCALA3"); } } }
        public string VALORESCALA4 { get => ValorEscala4; set { if(ValorEscala4 != value) { ValorEscala4 = value; OnPropertyChanged("VALORESCALA4"); } } }
        public string VALORESCALA5 { get => ValorEscala5; set { if(ValorEscala5 != value) { ValorEscala5 = value; OnPropertyChanged("VALORESCALA5"); } } }


        /// <summary>
        /// Backing property for ESCALASMOSTRAR; like the others, writing it directly skips
        /// notification.
        /// </summary>
        private string EscalasMostrar { get; set; }

        public string ESCALASMOSTRAR { get => EscalasMostrar; set { if(EscalasMostrar != value) { EscalasMostrar = value; OnPropertyChanged("ESCALASMOSTRAR"); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks for subscribers before invoking; with none attached, the setters only store the
        /// value.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
