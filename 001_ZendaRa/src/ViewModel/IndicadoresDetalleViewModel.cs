/*
 * A bindable row of figures for one period, where only Bold notifies listeners, and only when its
 * value changes. ValorReal, ValorMeta and Porcentaje are decimals stored as given, so Porcentaje
 * is not computed from the other two here.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class IndicadoresDetalleViewModel : INotifyPropertyChanged
    {
        public int IdModelo { get; set; }
        public int IdPeriodo { get; set; }
        public string Periodo { get; set; }
        public int IdIndicador { get; set; }
        public decimal ValorReal { get; set; }
        public decimal ValorMeta { get; set; }
        public decimal Porcentaje { get; set; }
        public string  Semaforo { get; set; }
        /// <summary>
        /// Color, ColorHexa and ColorXam are three separate members; setting one does not update
        /// the others.
        /// </summary>
        public int Color { get; set; }
        public string ColorHexa { get; set; }
        public double PVA_PESO { get; set; }
        public int ContCamposAdic { get; set; }
        public Color ColorXam { get; set; }
        public string IconSource { get; set; }

        public string IconoCampos { get; set; }


        /// <summary>
        /// bold is itself public, so assigning it directly changes what Bold returns without
        /// raising PropertyChanged.
        /// </summary>
        public bool bold { get; set; }

        public bool Bold
        {
            get { return bold; }
            set
            {
                if (bold != value)
                {
                    bold = value;
                    this.OnPropertyChanged("Bold");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
