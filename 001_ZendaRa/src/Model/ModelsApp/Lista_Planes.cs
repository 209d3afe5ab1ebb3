/*
 * Bindable row for one plan. Each of the six setters stores its value and then calls
 * RaisePropertyChanged with its property name, so a bound view updates on every assignment, even
 * when the value has not changed. Fields are written only through these setters.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace ZendaRa.Model.ModelsApp
{
    public class Lista_Planes : INotifyPropertyChanged
    {
        private int idmodelo;
        private int idplan;
        private string nombreplan;
        private decimal porcentajeplan;
        /// <summary>
        /// The date range is held as a single string, not as the two DateTime values that Plan
        /// uses. Producing that text is up to the caller.
        /// </summary>
        private string rangofecha;
        private Color color;

        public int Idmodelo
        {
            get => idmodelo;
            set
            {
                idmodelo = value;
                RaisePropertyChanged("Idmodelo");
            }
        }
        public int Idplan
        {
            get => idplan;
            set
            {
                idplan = value;
                RaisePropertyChanged("Idplan");
            }
        }
        public string Nombreplan
        {
            get => nombreplan;
            set
            {
                nombreplan = value;
                RaisePropertyChanged("Nombreplan");
            }
        }
        /// <summary>
        /// The property is named Porcentajeplan, but the matching constructor parameter is just
        /// porcentaje.
        /// </summary>
        public decimal Porcentajeplan
        {
            get => porcentajeplan;
            set
            {
                porcentajeplan = value;
                RaisePropertyChanged("Porcentajeplan");
            }
        }
        public string RangoFecha
        {
            get => rangofecha;
            set
            {
                rangofecha = value;
                RaisePropertyChanged("RangoFecha");
            }
        }
        public Color Color
        {
            get => color;
            set
            {
                color = value;
                RaisePropertyChanged("Color");
            }
        }

        /// <summary>
        /// Each assignment runs a setter that raises PropertyChanged. This is harmless, because no
        /// handler can be attached before the constructor returns.
        /// </summary>
        public Lista_Planes(
            int idmodelo,
            int idplan,
            string nombreplan,
            decimal porcentaje,
            string rangofecha,
            Color color
            )
        {
            this.Idmodelo = idmodelo;
            this.Idplan = idplan;
            this.Nombreplan = nombreplan;
            this.Porcentajeplan = porcentaje;
            this.RangoFecha = rangofecha;
            this.Color = color;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is invoked only when at least one subscriber exists. The string passed must
        /// equal a property name exactly for bindings to pick it up.
        /// </summary>
        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
