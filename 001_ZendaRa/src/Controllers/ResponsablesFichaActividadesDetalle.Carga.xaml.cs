/*
 * Loads one activity's detail from a web service and fills this page's labels, progress bar and
 * buttons. Each time the page appears, OnAppearing copies the identifiers from the parent tab page
 * and calls Conexion. Conexion posts those identifiers, reads the first returned activity, formats
 * its dates and percentages, and checks its timestamp against the one kept from the previous load.
 * It then asks VerificarPermisos whether editing is allowed. The constructor only prepares the
 * initial control visibility.
 */
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.PopUps;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendaRa.Tabs;

namespace ZendaRa.Controllers
{
    public partial class ResponsablesFichaActividadesDetalle : ContentPage
    {
        /// <summary>
        /// Runs as async void, so callers continue before the data arrives, and exceptions are
        /// handled only by the catch below.
        /// </summary>
        private async void Conexion()
        {
            try{
                detalle = new ObservableCollection<ResponsablesMisActividadesDetalleViewModel>();
                string Query = "/wswelretro/wswelretro.asmx/Obtiene_ActividadesRelacion_App";
                // The seven identifiers copied in OnAppearing are sent as form-encoded fields, so
                // OnAppearing must run before this method.
                HttpContent c = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdActividad", IdActividad),
                    new KeyValuePair<string, string>("v_l_IDInterno",IdInterno),
                    new KeyValuePair<string, string>("v_l_IDReferencia", IdReferencia),
                    new KeyValuePair<string, string>("v_l_TFormas", TFormas),
                    new KeyValuePair<string, string>("v_l_IDReferencia2", IdReferencia2),
                    new KeyValuePair<string, string>("v_l_TipoRelacion2", TipoRelacion2)
                });
                ConexionWebService Conexion = new ConexionWebService();
                string resultado = await Conexion.ObtieneDatos(Query, c, "Actidades - Detalle");
                // All values below come from element 0 of data.Actividades; an empty list throws
                // and falls into the catch.
                ResponsablesActividadesDetalleRootObject res = JsonConvert.DeserializeObject<ResponsablesActividadesDetalleRootObject>(resultado);
                Cump = res.data.Actividades[0].R320_PORCENTCUMP;
                Color color = Color.FromHex(res.data.Actividades[0].COLORHEXA);
                // The bar shows the compliance value and takes the colour of the returned hex
                // string.
                BarPointer.Value = Convert.ToDouble(Cump);
                BarPointer.Color = color;
                Cumplimiento.Text = string.Format("{0:n}", Cump) + "%";
                Actividad.Text = res.data.Actividades[0].NombActividad;
                Agenda.Text = "Agenda: " + res.data.Actividades[0].NombReferencia;
                Descripcion = res.data.Actividades[0].R320_DESCRIPCION;
                // The description button and label are shown only when there is description text.
                if (String.IsNullOrEmpty(Descripcion))
                {
                    lblDescripcion.IsVisible = false;
                    btnDescripcion.IsVisible = false;
                }
                else
                {
                    btnDescripcion.IsVisible = true;
                    lblDescripcion.IsVisible = true;
                }
                CumpResponsable.Text = CumplimientoResponsable;
                DateTime inicio = res.data.Actividades[0].R320_FECHAINICIO;
                DateTime fin = res.data.Actividades[0].R320_FECHAFINAL;
                // On the first load TimeStamp is null or empty, so no warning appears. On later
                // loads a differing server timestamp shows the popup before the new value is
                // stored.
                if (TimeStamp != "" && TimeStamp != null && !TimeStamp.Equals(res.data.Actividades[0].R320_TIMESTAMP))
                {
                    MensajeNotificacion EP = new MensajeNotificacion("W", "Los datos fueron modificados por otro " +
                        "usuario, por lo que fueron actualizados.");
                    await Navigation.PushPopupAsync(EP, true);
                }
                // Stored for the comparison on the next appearance.
                TimeStamp = res.data.Actividades[0].R320_TIMESTAMP;
                Inicio = string.Format("{0:dd/MM/yyyy}", inicio);
                Fin = string.Format("{0:dd/MM/yyyy}", fin);
                // This is a 12-hour format. For example, 14:30 gives 02:30 followed by the current
                // culture's PM designator.
                HoraInicio = string.Format("{0:hh:mm tt}", inicio);
                HoraFin = string.Format("{0:hh:mm tt}", fin);
                var fechareal = Inicio + " - " + Fin;
                var horaplanificada = HoraInicio + " - " + HoraFin;
                horas.Text = horaplanificada;
                fechas_reales.Text = fechareal;
                DateTime inicio_estimada = res.data.Actividades[0].R320_FECHAINICIO_ESTIMADA;
                DateTime fin_estimada = res.data.Actividades[0].R320_FECHAFINAL_ESTIMADA;
                string fechaestimada;//Estimada
                // The estimated range shows as not set only when both dates' string forms contain
                // 1900. For example, if both are 01/01/1900, the result is "No establecida"; if
                // only one is, both are formatted.
                if (inicio_estimada.ToString().Contains("1900") && fin_estimada.ToString().Contains("1900"))
                {
                    fechaestimada = "No establecida";
                }
                else
                {
                    fechaestimada = string.Format("{0:dd/MM/yyyy}", inicio_estimada) + " - " + string.Format("{0:dd/MM/yyyy}", fin_estimada);
                }
                fechas_estimadas.Text = fechaestimada;
                efectividad.Text = res.data.Actividades[0].R320_EFECTIVIDAD.ToString() + "%";
                peso.Text = res.data.Actividades[0].R320_PESO.ToString();
                // Editing is enabled only when the returned string is exactly "true". OnAppearing
                // disables Editar beforehand, so any other answer leaves it disabled.
                string p = await VerificarPermisos();
                PermisosEdicion = p;
                if (PermisosEdicion == "true")
                {
                    Editar.IsEnabled = true;
                }
                // The details are revealed and the activity indicator hidden only after every
                // field above has been filled.
                controles.IsVisible = true;
                ActIndicador.IsVisible = false;
            }catch(Exception){
                // Any failure, whether network, parsing or a missing element, ends here. The
                // controls are not made visible, and a message replaces them.
                BusyIndicator.IsVisible = false;
                Mensaje.Text = "No fue posible obtener los datos de la actividad";
            }
        }


        /// <summary>
        /// Opens the model-objects popup with identifiers taken from the parent in OnAppearing.
        /// </summary>
        private async void btnModelos_Clicked(object sender, EventArgs e)
        {
            ObjetosModelo OM = new ObjetosModelo(IdModelo, IdModeloSeleccionado, TipoObjeto,Administrador);
            await Navigation.PushPopupAsync(OM, true);
           
        }

        /// <summary>
        /// Copies the identifiers from the parent TabsDinamicos (or ActividadesTabs, when opened
        /// from the agenda) on each appearance and reloads, so returning to the page refreshes the
        /// data and repeats the timestamp check.
        /// </summary>
        protected override void OnAppearing(){
            // The page must be hosted in TabsDinamicos or ActividadesTabs. If the parent is
            // neither, agenda is null and the lines below throw.
            TabsDinamicos padre = this.Parent as TabsDinamicos;
            ActividadesTabs agenda = this.Parent as ActividadesTabs;
            IdModelo = padre != null ? padre.IdModelo : agenda.IdModelo;
            IdActividad = padre != null ? padre.IdActividad : agenda.IdActividad;
            IdInterno = padre != null ? padre.IdInterno : agenda.IdInterno;
            IdReferencia = padre != null ? padre.IdReferencia : agenda.IdReferencia;
            TFormas = padre != null ? padre.TFormas : agenda.TFormas;
            IdReferencia2 = padre != null ? padre.IdReferencia2 : agenda.IdReferencia2;
            TipoRelacion2 = padre != null ? padre.TipoRelacion2 : agenda.TipoRelacion2;
            IdModeloSeleccionado = padre != null ? padre.IdModeloSeleccionado : agenda.IdModeloSeleccionado;
            TipoObjeto = padre != null ? padre.TipoObjeto : agenda.TipoObjeto;
            Administrador = padre != null ? padre.Administrador : agenda.Administrador;
            IdGrupo = padre != null ? padre.IdGrupo : agenda.IdGrupo;
            IdUsuario = padre != null ? padre.IdUsuario : agenda.IdUsuario;
            CumplimientoResponsable = padre != null ? padre.Evaluacion : agenda.Evaluacion;
            // Propuesto exists only on TabsDinamicos; under ActividadesTabs it is false.
            Propuesto = padre?.Propuesto ?? false;
            // Editar is reset here so it stays disabled until the permission check in Conexion
            // enables it.
            Editar.IsEnabled = false;
            // Conexion is not awaited, so base.OnAppearing runs while the request is still
            // pending.
            this.Conexion();
            base.OnAppearing();

        }

        public ResponsablesFichaActividadesDetalle()
        {
            InitializeComponent();
            Editar.IsEnabled = false;
            // The six hour-editing controls below follow Editar_Horas. The next line sets it to
            // false, so they start hidden whatever the stored preference holds.
            bool Editar_Horas = Preferences.Get("EditarHorasActividades", true);
            Editar_Horas = false;
            lblHoraInicial.IsVisible = Editar_Horas;
            horaInicial.IsVisible = Editar_Horas;
            btnHoraInicial.IsVisible = Editar_Horas;
            lblHoraFinal.IsVisible = Editar_Horas;
            horaFinal.IsVisible = Editar_Horas;
            btnHoraFinal.IsVisible = Editar_Horas;
        }
    }
}
