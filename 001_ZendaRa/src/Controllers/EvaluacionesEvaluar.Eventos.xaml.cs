/*
 * Event handlers and lifecycle code for a page that evaluates one person's competencies. On
 * appearing and on retry, the page shows a busy indicator and reloads its data through Conexion on
 * a background thread. The edit button posts every competency's scale, comment and level back to a
 * web service as form fields. Those fields include the identifiers that the constructor copies
 * from the navigation info, so the constructor must run before any handler. The edit button is
 * turned off at construction, on appearing and at the start of a save, and after a failed save it
 * returns to Editable.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZendaRa.ViewModel;
using ZendaRa.Conexiones;
using ZendaRa.PopUps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;

namespace ZendaRa.Controllers
{
    public partial class EvaluacionesEvaluar : ContentPage
    {
        async void btnEditar_Clicked(object sender, EventArgs e)
        {
            // Turning the button off first keeps a second tap from sending a duplicate save while
            // the request is pending.
            btnEditar.IsEnabled = false;
            try
            {
                CompetenciasView.IsVisible = false;
                ActIndicador.IsVisible = true;
                BusyIndicator.IsBusy = true;

                string url = "/wswelretro/wswelretro.asmx/EvalComp_IncorporaCompetenciasEvaluacion";
                // The lists start as null, and concatenating null with a string gives the string,
                // so the first item needs no special case. For items with IDs 5 and 8 the loop
                // builds "5;8;", and the trim below leaves "5;8".
                string listaCompetencias = null;
                string listaEscalas = null;
                string listaComentarios = null;
                string listaNiveles = null;
                // All four lists are built in the same order, so the nth entry of each belongs to
                // the same competency. A null comment adds an empty entry instead of shifting the
                // others.
                foreach (EvaluacionesCompetenciasEvaluadoViewModel item in competencias)
                {
                    listaCompetencias = listaCompetencias + item.IDCOMPETENCIA.ToString() + ";";
                    listaEscalas = listaEscalas + item.ESCALA.ToString() + ";";
                    // Comments are joined with ";" as well, so a ";" typed inside a comment is
                    // turned into "," to keep this list aligned with the others.
                    listaComentarios = listaComentarios + item.COMENTARIOS?.Replace(";", ",") + ";";
                    listaNiveles = listaNiveles + item.IDNIVELCOMP.ToString() + ";";
                }
                // Drops the trailing ";" from each list. If competencias is empty the lists are
                // still null, Remove throws, and the catch shows the error popup.
                listaCompetencias = listaCompetencias.Remove(listaCompetencias.Length - 1);
                listaEscalas = listaEscalas.Remove(listaEscalas.Length - 1);
                listaComentarios = listaComentarios.Remove(listaComentarios.Length - 1);
                listaNiveles = listaNiveles.Remove(listaNiveles.Length - 1);

                // Each key and value is URL-encoded separately, and the pairs are joined with "&"
                // into an application/x-www-form-urlencoded body, so the ";" separators are sent
                // as %3B.
                IEnumerable<string> lista = new[]
                 {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IDEvaluacion",IdEvaluacion),
                    new KeyValuePair<string, string>("v_l_IDEvaluador",IdEvaluador),
                    new KeyValuePair<string, string>("v_l_IDEvaluado",IdEvaluado),
                    new KeyValuePair<string, string>("v_l_IDCuestionario",IdCuestionario),
                    new KeyValuePair<string, string>("v_l_Anno",Anno),
                    new KeyValuePair<string, string>("v_l_Mes",Mes),
                    new KeyValuePair<string, string>("v_s_ListCompetencias",listaCompetencias),
                    new KeyValuePair<string, string>("v_s_ListEscalasCompetencia",listaEscalas),
                    new KeyValuePair<string, string>("v_s_ListComentarioEscala",listaComentarios),
                    new KeyValuePair<string, string>("v_s_ListNivelReqCompetencia",listaNiveles)

                }.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value));
                var contenido = new StringContent(string.Join("&", lista), null,
                    "application/x-www-form-urlencoded"
                );

                VerificarDatos coneccion = new VerificarDatos();
                // If this call or the reload below throws, control jumps to the catch, and the
                // success popup appears only after the post returns.
                await coneccion.VerificaDatosWS(url, contenido, "Actualizar evaluación");


                var mensaje = new MensajeNotificacion("S", "Se guardaron los cambios de la evaluación.");//Notificaciones 
                await Navigation.PushPopupAsync(mensaje);
                // Reloads the page data on a background thread after a save.
                await Task.Run(()=> Conexion() );

            }
            catch (Exception ) {

                var mensaje2 = new MensajeNotificacion("E", "Ocurrió un problema al enviar los datos al servidor."); //Notificaciones 
                await Navigation.PushPopupAsync(mensaje2);
                // On failure the button goes back to Editable rather than to true, so an
                // evaluation that may not be edited stays locked.
                btnEditar.IsEnabled = Editable;

            }
           

        }

        /// <summary>
        /// Returns the application-level resource for keyName, or null when the key is absent,
        /// because TryGetValue leaves the out value at its default.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object resourceValue = null;
            Xamarin.Forms.Application.Current.Resources.TryGetValue(keyName, out resourceValue);
            return resourceValue;
        }


        /// <summary>
        /// Hides the content, the message and the retry button itself, and shows the busy indicator
        /// before reloading.
        /// </summary>
        async void sfReintentar_Clicked(object sender, EventArgs e)
        {
            CompetenciasView.IsVisible = false;
            Mensaje.IsVisible = false;
            sfReintentar.IsVisible = false;
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
         await Task.Run(()=> Conexion() );
        }

        protected async override void OnAppearing()
        {
            btnEditar.IsEnabled = false;

            // The descriptors are cleared before being added because OnAppearing runs each time
            // the page is shown, and adding again would stack duplicate grouping and sorting.
            // Items are grouped by DESCSUPERIOR, and the groups are ordered ascending.
            listaCompetencias.DataSource.GroupDescriptors.Clear();
            listaCompetencias.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
            {

                PropertyName = "DESCSUPERIOR"
            });

            listaCompetencias.DataSource.SortDescriptors.Clear();
            listaCompetencias.DataSource.SortDescriptors.Add(new Syncfusion.DataSource.SortDescriptor()
            {
                PropertyName = "DESCSUPERIOR",
                Direction = Syncfusion.DataSource.ListSortDirection.Ascending
            });


            CompetenciasView.IsVisible = false;
            ActIndicador.IsVisible = true;
            BusyIndicator.IsBusy = true;
            await Task.Run(()=> Conexion() );
     



            // base.OnAppearing runs only after the reload has finished.
            base.OnAppearing();

        }

 

        /// <summary>
        /// Maps the navigation info onto the fields sent by the save: IdReferencia3 becomes the
        /// evaluation, IdReferencia2 the evaluator, IdResponsable the evaluated person and
        /// IdReferencia the questionnaire.
        /// </summary>
        public EvaluacionesEvaluar(InfoNavegacion info)
        {
            InitializeComponent();

            btnEditar.IsEnabled = false;
            IdModelo = info.IdModelo;
            IdModeloSeleccionado = info.IdModeloSeleccionado;
            TipoObjeto = info.TipoObjeto;
            Administrador = info.Administrador;
            IdEvaluacion = info.IdReferencia3;
            IdEvaluador = info.IdReferencia2;
            IdEvaluado = info.IdResponsable;
            IdCuestionario = info.IdReferencia;
            Anno = info.Anno;
            Mes = info.Mes;
            FechaInicio = info.FechaInicial;
            FechaFin = info.FechaFinal;
            TimeStamp = info.TimeStamp;

            nombreEvaluado.Text = info.UsuarioFicha;
            xfImage.Source = info.FotoResponsable;
            Puesto.Text = info.Puesto;

            // Editable is kept so that the failure path of the save can restore the button, and
            // Operacion depends on whether the evaluation period is new.
            Editable = info.PermiteEditar;
            PeriodoEvaluacionNuevo = info.PeriodoEvaluacionNuevo;
            if (PeriodoEvaluacionNuevo)
            {
                Operacion = "0"; //Para alta
            }
            else
            {
                Operacion = "3"; //Para Actualización
            }
            // Tema is null when no "ColorTema" resource exists.
            Tema = (string)GetResourceValue("ColorTema");

        }

        private void sliderValor_ValueChanged(object sender, ValueChangedEventArgs e)
        {

        }
    }
}
