/*
 * Bindable row for one responsible person. It holds a name, a role, a model id and a responsible
 * id, and each setter raises PropertyChanged with its property name on every assignment.
 */
using System.ComponentModel;

namespace ZendaRa.Model.ModelsApp
{
    public class Lista_Responsable : INotifyPropertyChanged
    {        
        private string nombreresponsable;
        private string rolresponsable;
        private int idmodelo;
        private int idresponsable;

        public string Nombreresponsable
        {
            get => nombreresponsable;
            set
            {
                nombreresponsable = value;
                RaisePropertyChanged("Nombreresponsable");
            }
        }

        public string Rolresponsable
        {
            get => rolresponsable;
            set
            {
                rolresponsable = value;
                RaisePropertyChanged("Rolresponsable");
            }
        }

        public int Idmodelo
        {
            get => idmodelo;
            set
            {
                idmodelo = value;
                RaisePropertyChanged("Idmodelo");
            }
        }

        public int Idresponsable
        {
            get => idresponsable;
            set
            {
                idresponsable = value;
                RaisePropertyChanged("Idresponsable");
            }
        }

        /// <summary>
        /// The parameter order is name, model id, responsible id, then role. This differs from the
        /// field order, so positional callers must follow this signature exactly.
        /// </summary>
        public Lista_Responsable(string nombre, int idmodelo, int idresponsable, string rol)
        {            
            this.Nombreresponsable = nombre;
            this.Idmodelo = idmodelo;
            this.Idresponsable = idresponsable;
            this.Rolresponsable = rol;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached. A name that does not match a property
        /// exactly leaves bindings unchanged.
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
