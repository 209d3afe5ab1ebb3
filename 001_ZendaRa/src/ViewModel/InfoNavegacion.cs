/*
 * A bundle of navigation context: string identifiers and names, period dates, permission flags and
 * one ImageSource. Only FotoResponsable raises PropertyChanged. Every other member is a plain
 * auto-property, so a view bound to them does not refresh when they change later. Ids are strings,
 * and nothing here parses or checks them.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ZendaRa.ViewModel
{
    public class InfoNavegacion : INotifyPropertyChanged
    {
        public int NavStack { get; set; }
        public string Administrador { get; set; }
        public string NombreObjeto { get; set; }
        public string TipoObjeto { get; set; }
        public string TFormas { get; set; }
        public string TipoRelacion2 { get; set; }
        
        public string IdGrupo { get; set; }
        public string IdUsuario { get; set; }
        public string IdResponsable { get; set; }

        public string IdModelo { get; set; }
        public string IdModeloSeleccionado { get; set; }
        public string IdReferencia { get; set; }
        public string IdReferencia2 { get; set; }
        public string IdReferencia3 { get; set; }
        public string IdInterno { get; set; }
        public string IdActividad { get; set; }
        public string IdRegistro { get; set; }
        public string Porcentaje { get; set; }
        public string Evaluacion { get; set; }
        public string UsuarioFicha { get; set; }
        public string IdCompetencia { get; set; }
        public string URL { get; set; }
        public string IdCampo { get; set; }
        public int OrdenObjetos { get; set; }
        
        public bool AgregarBtnModelos { get; set; }
        public string Puesto { get; set; }
        public string Anno { get; set; }
        public string Mes { get; set; }
        /// <summary>
        /// FechaInicial and FechaFinal default to DateTime.MinValue if never set, and nothing
        /// checks that the first precedes the second.
        /// </summary>
        public DateTime FechaInicial { get; set; }

        public DateTime FechaFinal { get; set; }
        public string TimeStamp { get; set; }
        public bool TareaPadre { get; set; }
        /// <summary>
        /// All Permite flags start false, so every permission is off until a caller sets it.
        /// </summary>
        public bool PermiteEditar { get; set; }
        public bool PermiteConsultar { get; set; }
        public bool PermiteBorrar { get; set; }
        public bool PermiteCrear { get; set; }
        public bool Propuesto { get; set; }
        public bool PeriodoActual { get; set; }

        public bool FichaResponsables { get; set; }

        public bool PeriodoEvaluacionNuevo { get; set; }

        /// <summary>
        /// A private auto-property that serves as backing storage for FotoResponsable and behaves
        /// like a field.
        /// </summary>
        private ImageSource fotoResponsable { get; set; }

        public ImageSource FotoResponsable
        {
            get
            {
                return fotoResponsable;
            }

            set
            {
                // The event is raised on every assignment, even when the same image is assigned
                // again.
                fotoResponsable = value;
                OnPropertyChanged("FotoResponsable");

            }
        }

        


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers can raise a change for any name. With no handler attached, nothing
        /// happens.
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
