/*
 * Shows a risk matrix for one model. Probability labels run down the side and severity labels
 * across the top, and each cell holds the number of risks for that probability and severity under
 * the chosen quantification. Each time the page appears, GetLista asks the GraphQL service for the
 * model's matrix parameters, fills the picker with four quantification options and picks the one
 * the service marks as default. That choice, or a later pick from the picker, sets accion and
 * calls CargarMatriz, which rebuilds a DataTable and three dictionaries keyed by "probability
 * label - severity label". The grid's style and tap handlers rebuild that key from a cell's row
 * label and column header to look up color, ids and model. Awaited requests resume off the UI
 * thread, so control changes go through Device.BeginInvokeOnMainThread.
 */
using ZendaRa.Conexiones.Services;
using ZendaRa.Helpers;
using ZendaRa.Model;
using ZendaRa.Model.Models;
using GraphQL;
using GraphQL.Client.Http;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.Controllers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrizRiesgo : ContentPage
    {
        /// <summary>
        /// Supplies the GraphQLHttpClient for GetLista and CargarMatriz; each load asks it for a
        /// client through ConexionServicio.
        /// </summary>
        readonly CadenaConexion cadenaConexion = new CadenaConexion();
        /// <summary>
        /// Turns the r130Color value of a risk level into the Xamarin color stored for each matrix
        /// cell.
        /// </summary>
        readonly ColorXamarin colorXamarin = new ColorXamarin();
        /// <summary>
        /// Picker options, one per quantification with Key 0 to 3, rebuilt on every GetLista call.
        /// </summary>
        public List<InformacionCuantificacionRiesgo> Lista { get; set; }
        /// <summary>
        /// Filled by CargarMatriz: the key is the cell label "probability (max) - severity (max)"
        /// and the value is "idProbability-idSeverity", for example "4-7".
        /// </summary>
        public Dictionary<string, string> dictionaryIDs { get; set; }
        /// <summary>
        /// Same keys as dictionaryIDs, mapped to the model id returned with the matrix parameters.
        /// </summary>
        public Dictionary<string, int> dictionaryModel { get; set; }
        /// <summary>
        /// Same keys again, mapped to the risk level color that QueryCellStyle paints and
        /// GridTapped reads.
        /// </summary>
        public Dictionary<string, Xamarin.Forms.Color> dictionaryColorSelect { get; set; }
        /// <summary>
        /// Parsed once in the constructor and sent as the $modelo variable in every query.
        /// </summary>
        public int IdModelo { get; set; }
        /// <summary>
        /// Selected quantification key, 0 to 3, which decides which count query CargarMatriz runs
        /// for each cell.
        /// </summary>
        public int accion { get; set; }
        /// <summary>
        /// Text of the selected quantification, shown in the nameriesgo label.
        /// </summary>
        public string CuantificacionRiesgoName { get; set; }

        /// <summary>
        /// Grid settings are applied here, before CargarMatriz binds its first table.
        /// </summary>
        public MatrizRiesgo(ViewModel.InfoNavegacion info)
        {
            InitializeComponent();
            BindingContext = info;
            // int.Parse throws FormatException when info.IdModelo is not a whole number, so the
            // page cannot be built with such an id.
            IdModelo = int.Parse(info.IdModelo);
            SeleccionPicker.SelectedIndexChanged += SeleccionPicker_SelectedIndexChanged;
            // Columns come from the DataTable built by CargarMatriz, so column 0 holds the
            // probability labels and each later column one severity label.
            dataGrid.AutoGenerateColumns = true;
            // Star sizing splits the available width evenly among the generated columns.
            dataGrid.ColumnSizer = ColumnSizer.Star;
            dataGrid.NavigationMode = NavigationMode.Cell;
            // Cell navigation and selection let GridTapped report a single row and column, which
            // it turns into a matrix cell key.
            dataGrid.SelectionUnit = SelectionUnit.Cell;
            dataGrid.AutoGeneratingColumn += DataGrid_AutoGeneratingColumn;
            dataGrid.QueryCellStyle += DataGrid_QueryCellStyle;
            dataGrid.HeaderRowHeight = 75;
            dataGrid.RowHeight = 75;
            dataGrid.GridStyle = new ThemeResources.sfDataGridTheme();
            dataGrid.GridTapped += DataGrid_GridTapped;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page reloads the options and the
            // matrix from the service.
            GetLista(IdModelo);

        }


        /// <summary>
        /// Loads the quantification options and the axis captions, then calls CargarMatriz with the
        /// default quantification. Being async void, its failures are handled only by its own catch
        /// block.
        /// </summary>
        private async void GetLista(int modeloID)
        {
            try
            {
                GraphQLHttpClient graphQLClient = cadenaConexion.ConexionServicio();
                var requestGet = new GraphQLRequest
                {
                    Variables = new
                    {
                        modelo = modeloID
                    },
                    
                    
                    Query = @"query parametromatriz($modelo:ID!){ 
                                               parametrosMatriz(modelo:$modelo){ 
                                               idModelo, idmatriz, matrizGeneral,
                                               nameRiskresidual1, nameRiskresidual2, nameRiskresidual3,    
                                               nameProbabilidadesmc, nameSeveridadesmc, verCuantificaciondefault, 
                                               timestamp, modelo{ modNombre, modTimestamp }
                                               }}"
                };

                // ConfigureAwait(false) lets the rest run on a pool thread, so every UI change
                // below is marshalled with BeginInvokeOnMainThread.
                var dataEleResponse = await graphQLClient.SendQueryAsync<Data>(requestGet).ConfigureAwait(false);
                if (dataEleResponse.Errors == null)
                {
                    // An empty result falls through with no UI change and no matrix load.
                    if (dataEleResponse.Data.parametrosMatriz.Count > 0)
                    {

                        var encabezadoproba = dataEleResponse.Data.parametrosMatriz[0].nameProbabilidadesmc;
                        var encabezadoseve = dataEleResponse.Data.parametrosMatriz[0].nameSeveridadesmc;
                        var cuantificaciondefault = dataEleResponse.Data.parametrosMatriz[0].verCuantificaciondefault;
                        // Key 1 takes nameRiskresidual2 and Key 2 takes nameRiskresidual1. The
                        // keys, not the order of the name fields, pick the count query in
                        // CargarMatriz: 1 treatment, 2 control, 3 both.
                        Lista = new List<InformacionCuantificacionRiesgo>
                        {
                           
                            new InformacionCuantificacionRiesgo
                            {
                                Key=0,
                                Value="Inherente"
                            },
                             new InformacionCuantificacionRiesgo
                            {
                                Key=1,
                                Value=dataEleResponse.Data.parametrosMatriz[0].nameRiskresidual2
                            },
                              new InformacionCuantificacionRiesgo
                            {
                                Key=2,
                                Value=dataEleResponse.Data.parametrosMatriz[0].nameRiskresidual1
                            },
                              new InformacionCuantificacionRiesgo
                            {
                                Key=3,
                                Value=dataEleResponse.Data.parametrosMatriz[0].nameRiskresidual3
                            }
                        };

                        // Picks the option whose Key equals verCuantificaciondefault. Keys are
                        // unique, so at most one matches; if none does, accion and
                        // CuantificacionRiesgoName keep their previous values (0 and null on the
                        // first load).
                        for(var p=0; p< Lista.Count; p++)
                        {
                            if (Lista[p].Key == cuantificaciondefault)
                            {
                                accion = Lista[p].Key;
                                CuantificacionRiesgoName = Lista[p].Value;
                            }
                        }
                        
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                            {

                                MensajeError.IsEnabled = false;
                                MensajeError.IsVisible = false;
                                // Binding the list does not select the default option, so the
                                // matrix is loaded by the direct CargarMatriz call below.
                                SeleccionPicker.ItemsSource = Lista;

                                severidadname.Text = encabezadoseve;
                                probabilidadname.Text = encabezadoproba;
                                nameriesgo.Text = CuantificacionRiesgoName;
                                // Uses the accion chosen by the loop above.
                                CargarMatriz(IdModelo, accion);
                            });

                    }
                    
                }
                else
                {
                    // On a GraphQL error, the picker, the severity caption, the risk name and the
                    // grid are hidden and disabled, and the error text is set.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        MensajeError.Text = "Ocurrio un error";
                        SeleccionPicker.IsEnabled = false;
                        SeleccionPicker.IsVisible = false;
                        severidadname.IsEnabled = false;
                        severidadname.IsVisible = false;
                        nameriesgo.IsEnabled = false;
                        nameriesgo.IsVisible = false;
                        dataGrid.IsVisible = false;
                        dataGrid.IsEnabled = false;
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed request, replaces Lista with one entry whose
                // Key -1 holds the exception text, and shows the same error layout as a GraphQL
                // error.
                Lista = new List<InformacionCuantificacionRiesgo>
                        {

                            new InformacionCuantificacionRiesgo
                            {
                                Key=-1,
                                Value=ex.Message
                            }
                        };
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {

                    MensajeError.Text = "Ocurrio un error";
                    SeleccionPicker.IsEnabled = false;
                    SeleccionPicker.IsVisible = false;
                    severidadname.IsEnabled = false;
                    severidadname.IsVisible = false;
                    nameriesgo.IsEnabled = false;
                    nameriesgo.IsVisible = false;
                    dataGrid.IsVisible = false;
                    dataGrid.IsEnabled = false;

                });
            }
            
        }

        /// <summary>
        /// Runs when the user picks another quantification. It updates the label and the page
        /// state, then rebuilds the matrix for the new key.
        /// </summary>
        private void SeleccionPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only Lista entries are ever bound, so the cast gives an InformacionCuantificacionRiesgo.
            // Binding Lista again on a later appearance clears the selection, which leaves nothing
            // to load.
            InformacionCuantificacionRiesgo item = SeleccionPicker.SelectedItem as InformacionCuantificacionRiesgo;
            if (item == null)
            {
                return;
            }
            nameriesgo.Text = item.Value;
            accion = item.Key;
            CuantificacionRiesgoName = item.Value;
            CargarMatriz(IdModelo, accion);
        }
        /// <summary>
        /// Builds the matrix table and the three lookup dictionaries for one model and
        /// quantification. The accion parameter hides the property of the same name, so the passed
        /// value is the one used. The table and dictionaries are built fresh on each call and
        /// published only at the end.
        /// </summary>
        private async void CargarMatriz(int modeloID, int accion)
        {
            try
            {
                GraphQLHttpClient graphQLClient = cadenaConexion.ConexionServicio();
                var requestGet = new GraphQLRequest
                {
                    Variables = new
                    {
                        modelo = modeloID
                    },
                    Query = @"query parametromatriz($modelo:ID!){ 
                                               parametrosMatriz(modelo:$modelo){ 
                                               idModelo, idmatriz, matrizGeneral, timestamp, modelo{ modNombre, modTimestamp },    
                                               matriz{ r090Idmatriz, r090Nombre, r090Timestamp, matrizRelacion{ r095Idmatriz, r095Idprobabilidad, r095Idseveridad, r095NivelRiesgo, r095Nombre, r095Timestamp,       
                                               probabilidades{ r070Idprobabilidad, r070Nombre, r070ProbabilidadMax, r070Timestamp}, 
                                               severidades{ r080Idseveridad, r080Nombre, r080SeveridadMax, r080Timestamp},         
                                               nivelRiesgo{ r130Idnivel, r130Nombre, r130Color, r130Timestamp}
                                               }}}}"
                };

                // This query brings the whole matrix. Each matrizRelacion item links one
                // probability, one severity and one risk level with its color.
                var dataEleResponse = await graphQLClient.SendQueryAsync<Data>(requestGet).ConfigureAwait(false);
                // Created before the checks so that an empty table can still be bound when there
                // is no matrix to build.
                DataTable data = new DataTable();
                if (dataEleResponse.Errors == null)
                {
                    // With no parameters returned, the dictionaries keep their old contents, but
                    // the empty table is still bound below.
                    if (dataEleResponse.Data.parametrosMatriz.Count > 0)
                    {

                        var idmodelo = dataEleResponse.Data.parametrosMatriz[0].idModelo;
                        var IdMatriz = dataEleResponse.Data.parametrosMatriz[0].idmatriz;
                        /***** guardar en Dictionary ********/
                        Dictionary<string, string> dictionaryid = new Dictionary<string, string>();
                        Dictionary<string, int> dictionarymodel = new Dictionary<string, int>();
                        Dictionary<string, Xamarin.Forms.Color> dictionaryColor = new Dictionary<string, Xamarin.Forms.Color>();
                        // An IdMatriz of 0 or less skips the build, so the grid gets an empty
                        // table and the dictionaries become empty.
                        if (IdMatriz > 0)
                        {
                            
                            // Only the first matrix is read. Both loops index relations by
                            // position, so arralistvalores[i] always describes matrizRelacion[i].
                            int tamanomatriz = dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion.Count();
                           
                            // The first column, named by a single space, holds the probability
                            // labels and is the primary key, so data.Rows.Contains can find a row
                            // by its label.
                            data.Columns.Add(" ", typeof(string));
                            data.PrimaryKey = new DataColumn[1] { data.Columns[" "] };
                            System.Collections.ArrayList arralistvalores = new System.Collections.ArrayList();
                            // First pass: adds one column per distinct severity label and records
                            // one "probability - severity" label per relation.
                            for (int i = 0; i < tamanomatriz; i++)
                            {
                                // entra aqui los items de severidad
                                var tablaseveridadname = dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[i].severidades[0].r080Nombre;
                                var tablaseveridadmax = System.Math.Round(dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[i].severidades[0].r080SeveridadMax, 2);
                                // Each label adds its max rounded to two places, e.g. a severity
                                // Alta with max 3.456 becomes "Alta (3.46)". Math.Round rounds
                                // halves to even, and the number is formatted in the current
                                // culture.
                                var tablaSeveridad = string.Format("{0} ({1})", tablaseveridadname, tablaseveridadmax);
                                // Severities shared by several relations give a single column,
                                // placed in the order first seen.
                                if (!data.Columns.Contains(tablaSeveridad))
                                {
                                    data.Columns.Add(tablaSeveridad, typeof(string));
                                }
                                // entra aqui los valores de probabilidad
                                var nombreProbabilidad = dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[i].probabilidades[0].r070Nombre;
                                var probabilidadMax =  System.Math.Round(dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[i].probabilidades[0].r070ProbabilidadMax,2);
                                var etiquetaProbabilidad = string.Format("{0} ({1})", nombreProbabilidad, probabilidadMax);
                                
                                // aqui se guarda el listado de los riesgos que son (probabilidad - severidad)
                                arralistvalores.Add(etiquetaProbabilidad + " - " + tablaSeveridad);
                            }
                            // Second pass: one row per distinct probability label, in order of
                            // first appearance. A label already added is skipped, so each row is
                            // filled only once.
                            for (int i = 0; i < tamanomatriz; i++)
                            {
                                var tablaprobabilidadname = dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[i].probabilidades[0].r070Nombre;
                                var tablaprobabilidadmax = System.Math.Round(dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[i].probabilidades[0].r070ProbabilidadMax,2);
                                var Fila = string.Format("{0} ({1})", tablaprobabilidadname, tablaprobabilidadmax);
                                

                                if (!data.Rows.Contains(Fila))
                                {
                                    // Cells start null, and a cell with no matching relation, or
                                    // whose count query fails, stays empty.
                                    string[] valores = new string[data.Columns.Count];
                                    valores[0] = Fila;
                                    int columna_actual=1;
                                    while (columna_actual < data.Columns.Count)
                                    {
                                        // Builds a label in the same form as the first pass, e.g.
                                        // "Baja (0.2) - Alta (3.46)", and then scans every
                                        // relation for it.
                                        var nombreRiesgo = Fila + " - " + data.Columns[columna_actual].ColumnName;
                                        int valorlista = 0;
                                        while(valorlista < arralistvalores.Count)
                                        {
                                            string riesgoComparado = arralistvalores[valorlista].ToString();
                                            int idprobabilidad;
                                            int idseveridad;


                                            // The match is a substring test on the full label.
                                            // valorlista is the index of the matching relation and
                                            // is used to read its ids and its color.
                                            if (nombreRiesgo.Contains(riesgoComparado))
                                            {
                                                string CantidadRiesgos = string.Empty;
                                                idprobabilidad = dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[valorlista].r095Idprobabilidad;
                                                idseveridad = dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[valorlista].r095Idseveridad;

                                                string query = string.Empty;
                                                // Chooses the count query by quantification: 0
                                                // inherent, 1 treatment, 2 control, 3 treatments and
                                                // controls. Each query aliases its result field to
                                                // the name the Data type reads. A value outside 0 to
                                                // 3 leaves the query empty.
                                                switch (accion)
                                                {
                                                    case 0:
                                                        query = @"query riesgos($modelo:ID!, $probabilidad: ID!, $severidad: ID!){
                                                     Inherente: riesgosPorInherente(modelo:$modelo, probabilidad:$probabilidad, severidad:$severidad){
                                                    ...CamposRiesgos
                                                    }
                                                  }

                                                        fragment CamposRiesgos on R000RiesgosTypes{
                                                           r000Idmodelo, r000Idriesgo, r000Nombre, r000Timestamp }
                                                ";
                                                        break;
                                                    case 1:
                                                        query = @"query riesgos($modelo:ID!, $probabilidad: ID!, $severidad: ID!){
                                                   Tratamiento: riesgosPorTratamiento(modelo:$modelo, probabilidad:$probabilidad, severidad:$severidad){
                                                        ...CamposRiesgos
                                                    }
                                                  }

                                                        fragment CamposRiesgos on R000RiesgosTypes{
                                                           r000Idmodelo, r000Idriesgo, r000Nombre, r000Timestamp }
                                                ";
                                                        break;
                                                    case 2:
                                                        query = @"query riesgos($modelo:ID!, $probabilidad: ID!, $severidad: ID!){
                                                    Control: riesgosPorControl(modelo:$modelo, probabilidad:$probabilidad, severidad:$severidad){
                                                        ...CamposRiesgos
                                                    }
                                                  }

                                                        fragment CamposRiesgos on R000RiesgosTypes{
                                                           r000Idmodelo, r000Idriesgo, r000Nombre, r000Timestamp }
                                                ";
                                                        break;
                                                    case 3:
                                                        query = @"query riesgos($modelo:ID!, $probabilidad: ID!, $severidad: ID!){
                                                    Ambos: riesgosPorTratamientosControles(modelo:$modelo, probabilidad:$probabilidad, severidad:$severidad){
                                                        ...CamposRiesgos
                                                    }
                                                  }

                                                        fragment CamposRiesgos on R000RiesgosTypes{
                                                           r000Idmodelo, r000Idriesgo, r000Nombre, r000Timestamp }
                                                ";
                                                        break;

                                                }

                                                // Sends one request per matched cell and awaits each
                                                // in turn, so load time grows with the number of
                                                // relations.
                                                var requestGet2 = new GraphQLRequest
                                                {
                                                    Variables = new
                                                    {
                                                        modelo = modeloID,
                                                        probabilidad = idprobabilidad,
                                                        severidad = idseveridad
                                                    },
                                                    Query = query
                                                };

                                                var respuesta = await graphQLClient.SendQueryAsync<Data>(requestGet2).ConfigureAwait(false);

                                                // On an error for this cell, the count is dropped
                                                // and nothing is added to the dictionaries.
                                                if (respuesta.Errors == null)
                                                {
                                                    // The cell shows how many risks the service returned
                                                    // for this pair; a list of 5 becomes "5".
                                                    switch (accion)
                                                    {
                                                        case 0:
                                                            CantidadRiesgos = Convert.ToString(respuesta.Data.Inherente.Count);
                                                            break;
                                                        case 1:
                                                            CantidadRiesgos = Convert.ToString(respuesta.Data.Tratamiento.Count);
                                                            break;
                                                        case 2:
                                                            CantidadRiesgos = Convert.ToString(respuesta.Data.Control.Count);
                                                            break;
                                                        case 3:
                                                            CantidadRiesgos = Convert.ToString(respuesta.Data.Ambos.Count);
                                                            break;

                                                    }

                                                    // Only the first matched relation for a label is
                                                    // stored, and all three dictionaries are filled
                                                    // together so they share the same keys. A later
                                                    // match for the same label still overwrites the cell
                                                    // count.
                                                    if (!dictionaryid.ContainsKey(nombreRiesgo))
                                                    {
                                                        string ids = string.Format("{0}-{1}", idprobabilidad, idseveridad);
                                                        dictionaryid.Add(nombreRiesgo, ids);
                                                        dictionarymodel.Add(nombreRiesgo, idmodelo);
                                                        // The color comes from the first risk level of the
                                                        // matched relation.
                                                        Xamarin.Forms.Color rgb = colorXamarin.FormatoColor(dataEleResponse.Data.parametrosMatriz[0].matriz[0].matrizRelacion[valorlista].nivelRiesgo[0].r130Color);
                                                        dictionaryColor.Add(nombreRiesgo, rgb);
                                                    }
                                                    valores[columna_actual] = CantidadRiesgos; 
                                                }
                                                
                                            }
                                            valorlista = valorlista + 1;
                                        }
                                        columna_actual = columna_actual + 1;
                                    }
                                    // The values array was sized before the column loop, so it
                                    // lines up with every column, including the label column at
                                    // index 0.
                                    data.Rows.Add(valores);
                                    
                                }


                            }
                            
                        }
                        /****** obtenemos el diccionario *****/
                        dictionaryModel = dictionarymodel;
                        // The dictionaries are published before the table is bound on the UI
                        // thread, so the style pass for the new table reads the new colors.
                        dictionaryIDs = dictionaryid;
                        dictionaryColorSelect = dictionaryColor;
                    }
                    // Runs for any response without errors, so even an empty matrix replaces the
                    // grid's content and hides the error label.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        dataGridError.IsEnabled = false;
                        dataGridError.IsVisible = false;
                        dataGrid.IsVisible = true;
                        dataGrid.IsEnabled = true;

                            dataGrid.ItemsSource = data;
                        

                        
                    });
                }
                else
                {
                    // A GraphQL error hides the grid and shows the message in dataGridError. The
                    // picker stays usable, so another pick runs the load again.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        dataGridError.Text = "Ocurrio un error";
                        dataGrid.IsVisible = false;
                        dataGrid.IsEnabled = false;
                    });
                }
            }
            catch
            {
                // Any exception ends here with the same display, for example indexing an empty
                // matriz, severidades, probabilidades or nivelRiesgo list at position 0.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    dataGridError.Text = "Ocurrio un error";
                    dataGrid.IsVisible = false;
                    dataGrid.IsEnabled = false;
                });
            }
        }
        /// <summary>
        /// Rebuilds the cell label from the tapped row's first value and the column header, the
        /// same form used as the dictionary key. It then looks up that cell's ids, model id and
        /// color.
        /// </summary>
        private void DataGrid_GridTapped(object sender, GridTappedEventArgs e)
        {
            var rowIndex = e.RowColumnIndex.RowIndex;
            int columnIndex = e.RowColumnIndex.ColumnIndex;
            // Column 0 is the label column, and rows whose record is not a DataRowView are
            // ignored.
            if (columnIndex > 0 && dataGrid.GetRecordAtRowIndex(rowIndex) is DataRowView)
            {
                var probabilidadname = (dataGrid.GetRecordAtRowIndex(rowIndex) as DataRowView).Row.ItemArray[0];
                var header = dataGrid.Columns[columnIndex].HeaderText;
                var model = "";
                var riesgoname = string.Format("{0} - {1}", probabilidadname, header);
                // Black is kept when no stored key matches the tapped cell.
                Xamarin.Forms.Color color = Color.FromRgb(0, 0, 0);
                // para obtener los Idprobabilidad y IdSeveridad
                foreach (KeyValuePair<string, string> item in dictionaryIDs)
                {
                    // Uses a substring test, so every key that contains the label matches, and the
                    // last match in enumeration order is the one kept.
                    if (item.Key.ToString().Contains(riesgoname))
                    {
                        string valor = item.Value.ToString();
                        // The value has the form "idProbability-idSeverity". For "4-7", posdeguion
                        // is 1, the text before it gives 4, and "-7" with the hyphen removed gives
                        // 7.
                        int posdeguion = valor.IndexOf("-");
                        int idprobabilidad = Math.Abs(Convert.ToInt32(valor.Substring(0, posdeguion)));
                        int idseveridad = Math.Abs(Convert.ToInt32(valor.Substring(posdeguion).Replace("-", "")));
                    }

                }
                // para obtener el idmodelo
                foreach (KeyValuePair<string, int> item in dictionaryModel)
                {
                    // Same substring lookup, keeping the model id of the last matching key as
                    // text.
                    if (item.Key.ToString().Contains(riesgoname))
                    {
                        model = Convert.ToString(item.Value);
                    }

                }
                // para obtener el color
                foreach (KeyValuePair<string, Xamarin.Forms.Color> item in dictionaryColorSelect)
                {
                    if (item.Key.ToString().Contains(riesgoname))
                    {
                        color = item.Value;
                    }

                }

            }

        }

        /// <summary>
        /// Paints the label column gray and bold, and paints each matrix cell with the color stored
        /// for its label in dictionaryColorSelect.
        /// </summary>
        private void DataGrid_QueryCellStyle(object sender, QueryCellStyleEventArgs e)
        {
            if (e.ColumnIndex == 0)
            {
                e.Style.BackgroundColor = Xamarin.Forms.Color.LightGray;
                e.Style.ForegroundColor = Xamarin.Forms.Color.Black;
                e.Style.FontAttribute = Xamarin.Forms.FontAttributes.Bold;
            }
            if (e.ColumnIndex > 0)
            {
                var getRowData = dataGrid.GetRecordAtRowIndex(e.RowIndex);
                // Rows without a record get no cell color.
                if (getRowData != null)
                {
                    var probabilidadname = (getRowData as DataRowView).Row.ItemArray[0];
                    var header = dataGrid.Columns[e.ColumnIndex].HeaderText;
                    var riesgoname = string.Format("{0} - {1}", probabilidadname, header);

                    foreach (KeyValuePair<string, Xamarin.Forms.Color> item in dictionaryColorSelect)
                    {
                        // Same substring lookup as GridTapped. A cell with no stored color gets no
                        // background from this loop.
                        if (item.Key.ToString().Contains(riesgoname))
                        {
                            e.Style.BackgroundColor = item.Value;
                            e.Style.ForegroundColor = Xamarin.Forms.Color.Black;
                            e.Style.FontAttribute = Xamarin.Forms.FontAttributes.Bold;
                        }

                    }
                }
                  
            }
            // Marks the event as handled so the grid uses the style set here.
            e.Handled = true;
        }
        /// <summary>
        /// Called for each column generated from the DataTable, giving every header bold text of
        /// size 12.
        /// </summary>
        private void DataGrid_AutoGeneratingColumn(object sender, Syncfusion.SfDataGrid.XForms.AutoGeneratingColumnEventArgs e)
        {

            e.Column.HeaderFontAttribute = FontAttributes.Bold;
            e.Column.HeaderCellTextSize = 12;
        }
    }
}
