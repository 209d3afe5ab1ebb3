/*
 * Shows the "more" tab of a responsable's record. Each time it appears, it copies the identifiers
 * from its parent ResponsablesFichaTabs, asks the web service for that responsable's tasks and
 * counts the overdue ones. It shows that count on the parent tab badge and on the first list item.
 * Tapping a list item opens a detail page and passes it the copied identifiers in one
 * InfoNavegacion. The page works only inside ResponsablesFichaTabs, since OnAppearing and the
 * fetch cast Parent to that type.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using ZendaRa.Conexiones;
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMas : ContentPage
    {
        /// <summary>
        /// Being static, this and IdResponsable are shared by every instance of the page, and each
        /// OnAppearing overwrites them.
        /// </summary>
        static string IdModelo { get; set; } //Responsable específico
        static string IdResponsable { get; set; } //Seleccionado
        public string IdModeloSeleccionado;
        public string TipoObjeto;
        public int TareasAtrasadas;
        
        private string IdGrupo;
        private string Administrador;
        private string IdUsuario;


        private async void ObtieneObjetos()
        {
            try
            {
                // Both ids are posted as form fields, and the JSON reply is read as
                // ResponsablesEntidadesModelRootObject.
                string url = "/wswelretro/wswelretro.asmx/Obtiene_EntidadesResponsable_App";
                var postData = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdResponsable", IdResponsable)
                });
                var getResponse = await new ConexionWebService().ObtieneDatos(url, postData, "Actividades");
                var listaobjetos = JsonConvert.DeserializeObject<ResponsablesEntidadesModelRootObject>(getResponse);
                var cantidad = listaobjetos.data.Tareas.Count;
                // With no tasks nothing is updated, so the tab badge and the list item keep their
                // earlier values.
                if (cantidad > 0)
                {
                    for (int i = 0; i < cantidad; i++)
                    {
                        var fecha_final = listaobjetos.data.Tareas[i].FechaFinal;
                        // A task counts as overdue when its end date is already past and it is
                        // less than 100 percent done; for example, an end date of yesterday with
                        // Cumplimiento 80 counts, while the same task at 100 does not.
                        if ((DateTime.Now - fecha_final).TotalDays > 0 && listaobjetos.data.Tareas[i].Cumplimiento<100)
                        {
                            TareasAtrasadas++;//Tareas vencidas
                        }
                    }
                    (this.Parent as ResponsablesFichaTabs).ActualizarBadges("Tareas", TareasAtrasadas);

                    // The item badge is shown only when the count is above zero.
                    bool VerBadge = false;
                    if(TareasAtrasadas>0)
                    {
                        VerBadge = true;
                    }
                    viewModel.Items[0].Valor = TareasAtrasadas.ToString();
                    viewModel.Items[0].VerBadge = VerBadge;
                }
            }
            catch
            {
                
            }
        }
        
        async void List_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            var item = e.ItemData as Model.PopUpItems;
            // Every target page gets the same snapshot, including how deep the navigation stack is
            // at the moment of the tap.
            var InfoModelo = new InfoNavegacion()
            {
                NavStack = Navigation.NavigationStack.Count,
                IdModelo = IdModelo,
                IdResponsable = IdResponsable,
                IdModeloSeleccionado = IdModeloSeleccionado,
                TipoObjeto = TipoObjeto,
                IdGrupo = IdGrupo, //Planes
                Administrador = Administrador, //Planes
                IdUsuario = IdUsuario, //Planes
            };
            // Ids are compared as strings; an Id outside "1" to "5" opens nothing.
            if (Equals(item.Id, "1"))
            {
                 await Navigation.PushAsync(new ResponsablesFichaMisTareas(InfoModelo));
            }
            if (Equals(item.Id, "2"))//Tableros
            {
                await Navigation.PushAsync(new Tableros(InfoModelo));
            }
            if (Equals(item.Id, "3"))//Reportes por personas
            {
                await Navigation.PushAsync(new ReportesArbol(InfoModelo));
            }
            if (Equals(item.Id, "4"))//Calendario
            {
                await Navigation.PushAsync(new Calendario(InfoModelo));
            }
            if (Equals(item.Id, "5"))//Evaluaciones por evaluador
            {
                await Navigation.PushAsync(new EvaluacionesporEvaluador(InfoModelo));
            }
        }

        protected override void OnAppearing()
        {
            // Reset before the fetch, since ObtieneObjetos adds to this counter and would
            // otherwise count the same tasks again each time the page reappears.
            TareasAtrasadas = 0;
            var Parent = this.Parent as ResponsablesFichaTabs;
            IdModelo = Parent.IdModelo;
            IdResponsable = Parent.IdResponsable;
            IdModeloSeleccionado = Parent.IdModeloSeleccionado;
            TipoObjeto = Parent.TipoObjeto;
            IdGrupo = Parent.IdGrupo;
            Administrador = Parent.Administrador;
            IdUsuario = Parent.IdUsuario;
            // Not awaited, so base.OnAppearing runs and the page shows before the count arrives;
            // any error during the fetch is caught and dropped inside ObtieneObjetos.
            ObtieneObjetos();
            base.OnAppearing();
        }

        public ResponsablesFichaMas()
        {
            // Builds the page from its XAML; the identifiers are filled in later, in OnAppearing.
            InitializeComponent();
        }
    }
}
