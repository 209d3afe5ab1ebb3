/*
 * Holds three counters and exposes each one twice: as a settable int, and as a read-only text form
 * that is null when the count is zero or less. Setting an int property raises PropertyChanged for
 * both the int and its text twin, so bindings to either one refresh. Each setter skips everything
 * when the value is unchanged.
 */
using System.ComponentModel;
using Xamarin.Forms;
using ZendaRa.Model;

namespace ZendaRa.ViewModel
{
    public class ResponsablesFichaBadgesViewModel : INotifyPropertyChanged
    {
        #region Variables

        private int contIndicadores;
        private int contCompetencias;
        private int contActividades;
        private int contadorTareas;
        #endregion
        #region Propiedades
        /// <summary>
        /// Turns the count into text. For example, 3 gives "3", while 0 or a negative count gives
        /// null rather than "0", so a bound label shows nothing.
        /// </summary>
        public string CountAct
        {
            get
            {
                if (contActividades > 0)
                    return contActividades.ToString();
                else
                    return null;
            }
        }
        public string CountTareas
        {
            get
            {
                if (contadorTareas > 0)
                    return contadorTareas.ToString();
                else
                    return null;
            }
        }
        public string CountInd
        {
            get
            {
                if (contIndicadores > 0)
                    return contIndicadores.ToString();
                else
                    return null;
            }
        }
        public int CountValueAct
        {
            get { return contActividades; }
            // The text twin has no setter, so it can only be refreshed by naming it here.
            set
            {
                // An equal value returns early, so no event fires for either property.
                if (contActividades != value)
                {
                    contActividades = value;
                    OnPropertyChanged("CountValueAct");
                    OnPropertyChanged("CountAct");

                }
            }
        }

        public int CountValueTareas
        {
            get { return contadorTareas; }
            set
            {
                if (contadorTareas != value)
                {
                    contadorTareas = value;
                    OnPropertyChanged("CountValueTareas");
                    OnPropertyChanged("CountTareas");

                }
            }
        }

        public int CountValueIndicadores
        {
            get { return contIndicadores; }
            set
            {
                if (contIndicadores != value)
                {
                    contIndicadores = value;
                    OnPropertyChanged("CountValueIndicadores");
                    OnPropertyChanged("CountInd");
                }
            }
        }



        #endregion


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property names are passed as string literals, so renaming a property means updating the
        /// matching string here, or bindings stop refreshing.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
