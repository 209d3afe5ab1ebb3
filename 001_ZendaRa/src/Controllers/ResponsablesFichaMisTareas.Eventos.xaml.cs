/*
 * A Xamarin.Forms page lists tasks for the model chosen in a combo box, with a view model as its
 * binding context. Choosing a model awaits the view model's load, then reads the first KeeperList
 * entry to rebuild the toolbar and to show the objective text and the progress percentage. Tapping
 * a task cancels two named background jobs and opens one of two detail pages, chosen by the same
 * ToolBarRol flag. A text filter narrows the bound list. Taps read KeeperList and the combo
 * selection, so they rely on a model having been loaded first.
 */
using Plugin.Messaging;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZendaRa.Controllers.Tareas;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResponsablesFichaMisTareas : ContentPage
    {
        /// <summary>
        /// Parsed from the first KeeperList entry on each selection and each tap; it decides both
        /// the toolbar items and which detail page opens.
        /// </summary>
        private Boolean ToolBarRol = false;

        public ResponsablesFichaMisTareas()
        {
            InitializeComponent();
            // Every handler below casts BindingContext back to this view model type, so a
            // different binding context makes those casts throw.
            BindingContext = new ListaResponsablesMisTareasViewModel();
        }

        public void Drag(object sender, EventArgs e)
        {
            var materialItem = sender as View;
            ((ListaResponsablesMisTareasViewModel)this.BindingContext).Drag(materialItem);
        }

        public async void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            try
            {
                this.controles.IsVisible = false;
                // With no selection (index -1) the handler does nothing beyond hiding the
                // controls.
                if (this.comboBox.SelectedIndex >= 0)
                {
                    this.objeto.Text = "";
                    this.Cumplimiento.Text = "";
                    this.Mensaje.Text = "Cargando los objetivos estratégicos";
                    this.ActIndicador.IsVisible = true;

                    Modelo _modelo = (Modelo)this.comboBox.SelectedItem;
                    // Awaited so that KeeperList holds the new model's data before it is read
                    // below.
                    await ((ListaResponsablesMisTareasViewModel)this.BindingContext).SelectedItem(_modelo.id);

                    ToolBarRol = new Boolean();
                    // TryParse leaves false for null or for any text other than "true" or "false"
                    // in any letter case.
                    Boolean.TryParse(((ListaResponsablesMisTareasViewModel)this.BindingContext).KeeperList.FirstOrDefault().ToolBarRol, out ToolBarRol);

                    if (this.ToolBarRol)
                    {
                        // When btnModelos is null the toolbar is left unchanged.
                        if (this.btnModelos != null)
                        {
                            this.ToolbarItems.Clear();
                            this.ToolbarItems.Add(this.btnModelos);
                            // Exit replaces the whole MainPage rather than popping, which drops
                            // the modal stack.
                            this.ToolbarItems.Add(new ToolbarItem("Salir", "salir_white", () => { Application.Current.MainPage = new MainPage(); }, ToolbarItemOrder.Primary));
                        }
                    }
                    else
                    {
                        this.ToolbarItems.Clear();
                        this.ToolbarItems.Add(new ToolbarItem("Salir", "salir_white", () => { Application.Current.MainPage = new MainPage(); }, ToolbarItemOrder.Primary));
                    }

                    this.objeto.Text = ((ListaResponsablesMisTareasViewModel)this.BindingContext).KeeperList.FirstOrDefault().Objeto;
                    Double unused = new Double();
                    Double.TryParse(((ListaResponsablesMisTareasViewModel)this.BindingContext).KeeperList.FirstOrDefault().AvanceReal, out unused);
                    Double result = new Double();
                    Double.TryParse(unused.ToString(), out result);
                    // N2 gives two decimals in the current culture, so an AvanceReal of "45.5"
                    // shows as "45.50%", and text that fails to parse shows "0.00%".
                    this.Cumplimiento.Text = result.ToString("N2") + "%";
                    this.controles.IsVisible = true;
                    this.ActIndicador.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alerta", "ERROR: " + ex.Message, "cerrar");
                // Controls stay hidden after a failure; only the indicator is turned off.
                this.ActIndicador.IsVisible = false;
            }
        }

        private void btnModelos_Clicked(object sender, EventArgs e)
		{
            // Index 0 closes this modal and index 1 opens the list page with (0, 0); other indexes
            // do nothing, and neither call is awaited.
            switch (this.comboBox.SelectedIndex)
            {
                case 0:
                    Navigation.PopModalAsync();
                    break;
                case 1:
                    Navigation.PushModalAsync(new ListaResponsablesMisTareas(0, 0));
                    break;
            }
        }

        private async void Handle_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            try
            {
                Shiny.Jobs.IJobManager _jobManager = Shiny.ShinyHost.Resolve<Shiny.Jobs.IJobManager>();
                // Both jobs are cancelled before navigating; if the resolve returns null, this
                // step is skipped.
                if(_jobManager != null)
                {
                    await _jobManager.Cancel("AlertasJobsMisTareas");
                    await _jobManager.Cancel("AlertasJobs");
                }

                Tarea selectedItem = e.DataItem as Tarea;
                // Taps on items that are not a Tarea are ignored.
                if (selectedItem != null)
                {
                    ToolBarRol = new Boolean();
                    Boolean.TryParse(((ListaResponsablesMisTareasViewModel)this.BindingContext).KeeperList.FirstOrDefault().ToolBarRol, out ToolBarRol);
                    
                    if(this.ToolBarRol)
                    {
                        // The detail page gets the selected model's id, so a model must be
                        // selected.
                        Modelo _modelo = (Modelo)this.comboBox.SelectedItem;
                        await this.Navigation.PushModalAsync(new FichaMisTareas(0, selectedItem.Id, _modelo.id, false));
                    }
                    else
                    {
                        await this.Navigation.PushModalAsync(new FichaResponsablesMisTareas(selectedItem.Id, true));
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alerta", $"{ex.Message}", "Aceptar");
            }
        }

        public async void filterText_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Filtering runs only for at least three non-space characters or for empty text;
                // one or two characters keep the current list.
                if(e.NewTextValue.Trim().Length >= 3 || e.NewTextValue == "")
                {
                    ListaResponsablesMisTareasViewModel viewmodel = (ListaResponsablesMisTareasViewModel)this.BindingContext;

                    // Empty text restores the full list; otherwise the untrimmed text matches
                    // directly, by lowercasing both sides, or against the uppercased description,
                    // so "plan" finds "PLAN Anual".
                    if (e.NewTextValue == "" || e.NewTextValue.Trim().Length == 0)
                        listaTareas.ItemsSource = viewmodel.Tareas;
                    else
                        listaTareas.ItemsSource = viewmodel.Tareas.Where(x => x.Descripcion.Contains(e.NewTextValue) || x.Descripcion.ToLower().Contains(e.NewTextValue.ToLower()) || x.Descripcion.ToUpper().Contains(e.NewTextValue));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alerta", $"{ex.Message}", "Aceptar");
            }
        }
    }
}
