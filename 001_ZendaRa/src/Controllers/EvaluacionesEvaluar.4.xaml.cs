using DataType.Data.Serializados;
using ZendaRa.Servicios.Contratos;
using ZendaRa.Servicios.Implementaciones;
using IconApp;
using Newtonsoft.Json;
using Syncfusion.Data.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfRating.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Core.Models.EvaluacionesNS;
using Xamarin.Forms.Core.Services;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
	public partial class EvaluacionesEvaluar : ContentPage
	{
        private string rutaPadreFijo, rutaDestinoRestantes;
        bool modificar = false;
        bool removerItem = false;
        private bool GuardarAutomatico;
        Grid HijosActividadRemover;
        public EvaluacionesEvaluar ()
		{
			InitializeComponent ();

        }
        /// <summary>
        /// Every instance shares the static ViewModelInspeccion fields, so building a page replaces
        /// the data for any other instance. With automatic saving, the pending edit name is cleared
        /// and the competencies button is disabled until an edit is finished.
        /// </summary>
        private EvaluacionesEvaluar(ObservableCollection<IdNombreEdit> idNombre, ObservableCollection<Evaluaciones_Inspeccionar> evaluaciones, PreguntasInspeccion pregunta, bool GuardarSNAutomatico)
        {
            try
            {
                InitializeComponent();
                GuardarAutomatico = GuardarSNAutomatico;
                if (GuardarAutomatico == false)
                {
                    btnEditar.IsVisible = false;
                    btnCompetencias.IsEnabled = true;
                }
                else
                {
                    btnEditar.IsVisible = true;
                    btnCompetencias.IsEnabled = false;
                    ViewModelInspeccion.competenciaNombreEdicion = "";
                }
                ViewModelInspeccion.prePadre = pregunta;
                ViewModelInspeccion.idNombreEval = idNombre;
                ViewModelInspeccion.insPadre = evaluaciones;
                // RowsNumber must be set before the view model is created, since it is read at
                // that point.
                ViewModelInspeccion.RowsNumber = evaluaciones.Count();

                BindingContext = new ViewModelInspeccion();
                listaEvaluaciones.ItemsSource = ViewModelInspeccion.insPadre;

            }
            catch (Exception)
            {
                Functions.MostrarMensajeEmergente("Error ViewModelInspeccion");
            }
        }
        /// <summary>
        /// Factory that returns false with a null page instead of throwing; callers must check the
        /// result before using the out value.
        /// </summary>
        public static bool CrearEvaluacion(ObservableCollection<IdNombreEdit> listademodelosEditAux, ObservableCollection<Evaluaciones_Inspeccionar> lstEvaluaciones, PreguntasInspeccion pregunta, out EvaluacionesEvaluar evaluacionesEvaluaciones,bool GuardarSNAutomatico)
        {
            try
            {
                evaluacionesEvaluaciones = new EvaluacionesEvaluar(listademodelosEditAux, lstEvaluaciones, pregunta, GuardarSNAutomatico);
                return true;
            }
            catch (Exception)
            {
                evaluacionesEvaluaciones = null;
                Functions.MostrarMensajeEmergente("Error inicio de EvaluacionesEvaluar");
                return false;
            }

        }
        private void rating_ValueChanged(object sender, ValueEventArgs e)
        {
        }

        /// <summary>
        /// Builds two alternative layouts for each item: a star rating (visible by default) and a
        /// numeric value (hidden); a binding elsewhere decides which one is shown.
        /// </summary>
        private View CrearPlantillaEvaluacion()
        {
            StackLayout contenedor = new StackLayout();

            Grid evaluacionPorEscala = CrearGridEvaluacion("EvaluacionPorEscala", true);
            evaluacionPorEscala.Children.Add(CrearIconoLista());
            evaluacionPorEscala.Children.Add(CrearEtiquetaNombre());
            evaluacionPorEscala.Children.Add(CrearEtiquetaPeso("Peso: {0}", 1));

            SfRating rating = new SfRating { StyleId = "rating" };
            Grid.SetColumn(rating, 1);
            Grid.SetRow(rating, 2);
            rating.SetValue(SfRating.EnableCustomViewProperty, true);
            rating.SetBinding(SfRating.ItemSizeProperty, "TamañoItemRating");
            rating.SetBinding(SfRating.ItemsProperty, "listaItemsRating");
            rating.SetBinding(SfRating.ItemCountProperty, "ESCALASMOSTRAR");
            rating.SetBinding(SfRating.ValueProperty, "ESCALA");
            rating.SetBinding(VisualElement.IsEnabledProperty, "Habilitado");
            rating.ValueChanged += rating_ValueChanged;
            evaluacionPorEscala.Children.Add(rating);

            evaluacionPorEscala.Children.Add(CrearIconoEstado("comentarios.png", "VerComentarios", 1));
            evaluacionPorEscala.Children.Add(CrearIconoEstado("check.png", "VerCheck", 0));
            contenedor.Children.Add(evaluacionPorEscala);

            Grid evaluacionPorValores = CrearGridEvaluacion("EvaluacionPorValores", false);
            evaluacionPorValores.Children.Add(CrearIconoLista());
            evaluacionPorValores.Children.Add(CrearEtiquetaNombre());

            Label escala = CrearEtiquetaPeso("Escala: Excelente {0}", 1);
            escala.StyleId = "Escala";
            evaluacionPorValores.Children.Add(escala);
            evaluacionPorValores.Children.Add(CrearEtiquetaPeso("Peso: {0}", 2));

            StackLayout contenedorValores = new StackLayout();
            Grid.SetRow(contenedorValores, 3);
            Grid.SetColumn(contenedorValores, 1);
            Grid gridValores = new Grid();
            gridValores.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridValores.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(135) });
            gridValores.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridValores.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            SfNumericUpDown campoNumerico = new SfNumericUpDown { StyleId = "campoNumerico" };

            Slider sliderValor = new Slider { StyleId = "sliderValor" };
            Grid.SetRow(sliderValor, 0);
            Grid.SetColumn(sliderValor, 0);
            sliderValor.SetDynamicResource(Slider.MinimumTrackColorProperty, "ColorMinimo");
            sliderValor.SetDynamicResource(Slider.MaximumTrackColorProperty, "ColorMaximo");
            sliderValor.SetDynamicResource(Slider.ThumbColorProperty, "ColorMinimo");
            sliderValor.IsEnabled = false;
            // The slider only mirrors the numeric field, because its BindingContext is that field
            // and it is disabled; note that its range of 1..100 differs from the numeric field
            // minimum of 0.
            sliderValor.Maximum = 100;
            sliderValor.Minimum = 1;
            sliderValor.BindingContext = campoNumerico;
            sliderValor.SetBinding(Slider.ValueProperty, "Value");
            gridValores.Children.Add(sliderValor);

            Grid.SetRow(campoNumerico, 0);
            Grid.SetColumn(campoNumerico, 1);
            // Written as 0d because the property holds a double, and a boxed int would not match
            // that type.
            campoNumerico.SetValue(SfNumericUpDown.MinimumProperty, 0d);
            campoNumerico.SetDynamicResource(SfNumericUpDown.TextColorProperty, "PrimaryTextColor");
            campoNumerico.SetDynamicResource(SfNumericUpDown.UpDownButtonColorProperty, "PrimaryTextColor");
            campoNumerico.SetDynamicResource(VisualElement.BackgroundColorProperty, "TransperantBackgroundColor");
            campoNumerico.WidthRequest = 60;
            gridValores.Children.Add(campoNumerico);

            contenedorValores.Children.Add(gridValores);
            evaluacionPorValores.Children.Add(contenedorValores);

            evaluacionPorValores.Children.Add(CrearIconoEstado("comentarios.png", "VerComentarios", 1));
            evaluacionPorValores.Children.Add(CrearIconoEstado("check.png", "VerCheck", 0));
            contenedor.Children.Add(evaluacionPorValores);

            return contenedor;
        }

        /// <summary>
        /// Three columns (icon 40, content star, status icons 20) and four auto rows; the child
        /// helpers place their content by these indexes.
        /// </summary>
        private Grid CrearGridEvaluacion(string nombre, bool visible)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 5, 0, 5), IsVisible = visible, StyleId = nombre };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            for (int fila = 0; fila < 4; fila++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            return grid;
        }

        private StackLayout CrearIconoLista()
        {
            StackLayout contenedorIcono = new StackLayout { HorizontalOptions = LayoutOptions.Start };
            Grid.SetColumn(contenedorIcono, 0);
            // Spans the name row and the first detail row.
            Grid.SetRowSpan(contenedorIcono, 2);
            Grid fondo = new Grid();
            BoxView caja = new BoxView();
            caja.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
            Grid.SetRow(caja, 0);
            fondo.Children.Add(caja);
            IconView icono = new IconView();
            icono.SetDynamicResource(VisualElement.StyleProperty, "ListIconStyle");
            Grid.SetRow(icono, 0);
            fondo.Children.Add(icono);
            contenedorIcono.Children.Add(fondo);
            return contenedorIcono;
        }

        private Label CrearEtiquetaNombre()
        {
            Label nombre = new Label();
            nombre.SetDynamicResource(VisualElement.StyleProperty, "ListItemLabelStyle");
            nombre.SetBinding(Label.TextProperty, "NOMBRECOMPETENCIA");
            Grid.SetColumn(nombre, 1);
            Grid.SetRow(nombre, 0);
            return nombre;
        }

        private Label CrearEtiquetaPeso(string formato, int fila)
        {
            Label etiqueta = new Label { Style = (Style)Application.Current.Resources["SubLabelStyle"] };
            Grid.SetRow(etiqueta, fila);
            Grid.SetColumn(etiqueta, 1);
            // PESO is inserted into the {0} slot of formato, for example "Peso: {0}" with 3 gives
            // "Peso: 3".
            etiqueta.SetBinding(Label.TextProperty, new Binding("PESO", stringFormat: formato));
            etiqueta.VerticalTextAlignment = TextAlignment.Center;
            return etiqueta;
        }

        private IconView CrearIconoEstado(string imagen, string rutaVisible, int fila)
        {
            IconView icono = new IconView { Margin = new Thickness(0, 0, 3, 0) };
            icono.SetDynamicResource(IconView.ForegroundProperty, "ColorIconos");
            // rutaVisible names a bool property on the item, such as VerComentarios or VerCheck.
            icono.SetBinding(VisualElement.IsVisibleProperty, rutaVisible);
            icono.SetValue(IconView.SourceProperty, imagen);
            Grid.SetColumn(icono, 2);
            Grid.SetRow(icono, fila);
            icono.HeightRequest = 20;
            icono.WidthRequest = 20;
            icono.VerticalOptions = LayoutOptions.Start;
            return icono;
        }
        
        void AddNewComent(object sender, EventArgs e)
        {
            TappedGestures(sender, e);
        }
        void Eliminar(object sender, EventArgs e)
        {
            TappedGestures(sender, e);
        }
        /// <summary>
        /// Toggles the list between locked and editable and records the state in modificar.
        /// </summary>
        void Editar(object sender, EventArgs e)
        {
            if (listaEvaluaciones.IsEnabled)
            {
                listaEvaluaciones.IsEnabled = false;
                // MultiplyAlpha returns a new Color and the result is not assigned, so the
                // background does not change.
                listaEvaluaciones.BackgroundColor.MultiplyAlpha(0.5f);
                modificar = true;
            }
            else
            {
                listaEvaluaciones.IsEnabled = true;
                listaEvaluaciones.BackgroundColor.MultiplyAlpha(0f);
                modificar = false;
            }
        }

        /// <summary>
        /// Both the comment and the delete gestures route here; the tapped Grid's BindingContext
        /// chooses the item, matched by IDSECUENCIAEVAL, and the loop stops at the first match.
        /// </summary>
        void TappedGestures(object sender, EventArgs e)
        {
            if (sender is Grid)
            {
                var item = sender as Grid;
                var context = ((Grid)item).BindingContext;
                foreach (Evaluaciones_Inspeccionar lec in ViewModelInspeccion.insPadre)
                {
                    // A comment page is built for every item visited before the match, although it
                    // is pushed only in the comment branch.
                    Controllers.EvaluacionesDijeran validarComentario = new EvaluacionesDijeran(lec.DIJERANCOMENTMODEL, '2',lec.OPERACION);
                    validarComentario.idIns = lec.IDINSPECCION;
                    validarComentario.Title = "Dijeran un comentario " + ((Evaluaciones_Inspeccionar)context).NOMBRECOMPETENCIA;
                    if (((Evaluaciones_Inspeccionar)context).IDSECUENCIAEVAL == lec.IDSECUENCIAEVAL)
                    {
                        // This branch is taken only when sender is child 1 of item; since item is
                        // sender itself, IndexOf returns -1 unless the grid contains itself, so in
                        // practice the else branch runs.
                        if (((Grid)item).Children.IndexOf((View)sender) == 1)
                        {
                            
                            // Removal takes two taps: the first stores the grid in
                            // HijosActividadRemover, the second removes the stored item, which may
                            // differ from the one tapped second.
                            if (HijosActividadRemover != null)
                            {
                                ObservableCollection<Evaluaciones_Inspeccionar> insPadreAux = new ObservableCollection<Evaluaciones_Inspeccionar>();
                                ObservableCollection<IdNombreEdit> nombresPadreAux = new ObservableCollection<IdNombreEdit>();
                                EvaluacionesEvaluar Eval2;

                                // Both collections are rebuilt without the removed
                                // IDSECUENCIAEVAL; for IdNombreEdit, IdEditText is compared with
                                // that sequence value.
                                foreach (Evaluaciones_Inspeccionar insp in ViewModelInspeccion.insPadre)
                                {
                                    if (insp.IDSECUENCIAEVAL != ((Evaluaciones_Inspeccionar)HijosActividadRemover.BindingContext).IDSECUENCIAEVAL)
                                    {
                                        insPadreAux.Add(insp);
                                    }
                                }
                                foreach (IdNombreEdit insp in ViewModelInspeccion.idNombreEval)
                                {
                                    if (insp.IdEditText != ((Evaluaciones_Inspeccionar)HijosActividadRemover.BindingContext).IDSECUENCIAEVAL)
                                    {
                                        nombresPadreAux.Add(insp);
                                    }
                                }
                                ViewModelInspeccion.idNombreEval = nombresPadreAux;
                                ViewModelInspeccion.insPadre = insPadreAux;
                                // The page produced here is discarded; the call is kept for its
                                // side effect of reassigning the static ViewModelInspeccion state
                                // in the constructor.
                                CrearEvaluacion(ViewModelInspeccion.idNombreEval, ViewModelInspeccion.insPadre, ViewModelInspeccion.prePadre, out Eval2, GuardarAutomatico);
                                listaEvaluaciones.ItemsSource = ViewModelInspeccion.insPadre;
                                // Casts MainPage to ContentPage, so this throws if the main page
                                // is a different page type.
                                Grid gridTabla = (Grid)(((ContentPage)App.Current.MainPage).Content.FindByName("TablaCompetencias"));
                                if (gridTabla != null)
                                {
                                    Grid gridTabla7 = (Grid)(gridTabla.FindByName("TablaCompetencias"));
                                    gridTabla7.Children.Remove(HijosActividadRemover);
                                    foreach (var child in gridTabla7.Children)
                                    {
                                        // Every child of the table must be a Grid bound to an
                                        // Evaluaciones_Inspeccionar, or the cast throws; rows
                                        // after the removed one are set to their own
                                        // IDSECUENCIAEVAL value.
                                        if(((Evaluaciones_Inspeccionar)((Grid)child).BindingContext).IDSECUENCIAEVAL > ((Evaluaciones_Inspeccionar)HijosActividadRemover.BindingContext).IDSECUENCIAEVAL)
                                        {
                                            Grid.SetRow(child, ((Evaluaciones_Inspeccionar)((Grid)child).BindingContext).IDSECUENCIAEVAL);
                                        }
                                    }
                                    
                                }
                                // Runs even when gridTabla is null, which would throw here.
                                gridTabla.Children.Remove(HijosActividadRemover);
                                foreach (var child in gridTabla.Children)
                                {
                                    if (((Evaluaciones_Inspeccionar)((Grid)child).BindingContext).IDSECUENCIAEVAL > ((Evaluaciones_Inspeccionar)HijosActividadRemover.BindingContext).IDSECUENCIAEVAL)
                                    {
                                        Grid.SetRow(child, ((Evaluaciones_Inspeccionar)((Grid)child).BindingContext).IDSECUENCIAEVAL);
                                    }
                                }
                                HijosActividadRemover = null;
                                // Tells the next OnAppearing to run once more before saving.
                                this.removerItem = true;
                            }
                            else
                            {
                                HijosActividadRemover = item as Grid;
                            }
                        }
                        else
                        {
                            Evaluaciones_Inspeccionar comentarios = ((Evaluaciones_Inspeccionar)context);
                            validarComentario.ComentarioDijeran = comentarios.DIJERANCOMENTMODEL;
                            validarComentario.valorEditar = ((Evaluaciones_Inspeccionar)context).IDSECUENCIAEVAL.ToString();
                            App.PushAsync(validarComentario);
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// The automatic save runs first, but the "Falta por guardar" warning is still shown
        /// whenever competenciaNombreEdicion stays non-empty after it, so navigation happens only
        /// once no edit is pending.
        /// </summary>
        void gotoServiciosAdicionales(object sender, EventArgs e)
        {
            if (ViewModelInspeccion.competenciaNombreEdicion != "" && GuardarAutomatico == true)
            {
                ViewModelInspeccion.GuardarProceso("EVALUACION");
            }
            if (ViewModelInspeccion.competenciaNombreEdicion != "")
            {
                Functions.MostrarMensajeEmergente("Falta por guardar este item");
            }
            else
            {
                ViewModelInspeccion.DetalleCompentencia("ModificarCompetencias",null);
            }
        }
        void gotoModificarCuestionario(object sender, EventArgs e)
        {
            if (ViewModelInspeccion.competenciaNombreEdicion != "" && GuardarAutomatico == true)
            {
                ViewModelInspeccion.GuardarProceso("EVALUACION");
            }
            if (ViewModelInspeccion.competenciaNombreEdicion != "")
            {
                Functions.MostrarMensajeEmergente("Falta por guardar este item");
            }
            else
            {
                // The factory is passed along so the next screen can rebuild this page.
                ViewModelInspeccion.DetalleCompentencia("ModificarCuestionario",EvaluacionesEvaluar.CrearEvaluacion);
            }
        }
        public void CambioPagina()
        {
            OnAppearing();
        }
        protected override void OnAppearing()
        {
            // A removal sets removerItem; this branch clears the flag and re-enters once, so the
            // second pass runs the save and validation logic below with the flag already false.
            if (removerItem == true)
            {
                removerItem = false;
                OnAppearing();
            }
            else
            {
                // While pagePhone.overallGoBack is true, every save and validation step is
                // skipped; the flag is reset to false at the end of this method, so only one
                // appearance is skipped per setting.
                if (!pagePhone.overallGoBack)
                {
                    // With automatic saving on, a pending edit (competenciaNombreEdicion not
                    // empty) is saved right away; with it off, the user is only warned, and only
                    // when App.listaPreguntas has entries and a "REPORTE" document for this
                    // inspection is still Estados.PorCargar.
                    if (ViewModelInspeccion.competenciaNombreEdicion != "" && GuardarAutomatico == true)
                    {
                        ViewModelInspeccion.GuardarProceso("EVALUACION");
                    }
                    else if(ViewModelInspeccion.competenciaNombreEdicion !="" && GuardarAutomatico == false)
                    {
                        if(App.listaPreguntas.Count > 0)
                        {
                            int fPloc = App.ListaDocsInspStatic.FindIndex(p => p.IDINSPECCION == ViewModelInspeccion.IdInspeccion && p.TIPO.ToUpper() == "REPORTE" && p.ESTADO == Estados.PorCargar);
                            if (fPloc != -1)
                            {
                                Functions.MostrarMensajeEmergente("Falta guardar inspección");
                            }
                        }

                    }
                    else
                    {
                        try
                        {
                            // Only items with VALIDARNUMERICO == 1 that are NOLLENO and have
                            // CANTIDADPOSICIONESRESULTADO <= 0 count as unanswered; the first one
                            // found shows a message and returns, so GuardarSinEditar is not
                            // reached and base.OnAppearing, the flag reset and CambioPaginaEvent
                            // are skipped too.
                            foreach (Evaluaciones_Inspeccionar ins in ViewModelInspeccion.insPadre) {
                                if (ins.CANTIDADPOSICIONESRESULTADO <= 0 && ins.VALLENARESULTADO == posLlenoEva.NOLLENO 
                                    && ins.VALIDARNUMERICO == 1)
                                {
                                    Functions.MostrarMensajeEmergente("Falta responder " + ins.NOMBRECOMPETENCIA);
                                    return;
                                }
                            }
                            ViewModelInspeccion.GuardarSinEditar(true, "EVALUACION");
                        }
                        catch(Exception)
                        {
                            Functions.MostrarMensajeEmergente("Error");
                        }
                    }
                }
                // Runs on every path that reaches this point, including after a save or a warning.
                base.OnAppearing();
                pagePhone.overallGoBack = false;
                cambioPaginaServ.CambioPaginaEvent();
            }
        }
        /// <summary>
        /// Returning false lets the platform handle the back button as usual.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
