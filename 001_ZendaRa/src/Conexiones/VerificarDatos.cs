using ZendaRa.PopUps;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Xml.Linq;

namespace ZendaRa.Conexiones
{
    public class VerificarDatos
    {
        // Método a utilizar 
        public async Task<string> VerificaDatosWS(string MetodoWS, StringContent EncodedContent, string Titulo)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    //**************CONEXIÓN WEB SERVICE**************//

                    //Inicializa una instancia de un HTTP
                    HttpClient httpClient = new HttpClient();

                    // Establece un Límite de tiempo
                    httpClient.Timeout = TimeSpan.FromSeconds(45);

                    string Conexion, Directorio;
                    // Server selection mirrors ConexionWebService, using the same preference keys.
                    var ConexionPrueba = Preferences.Get("ConexionPrueba", false);
                    // Validación de la Conexión del APP (A) o de Prueba (B)
                    if (object.Equals(ConexionPrueba, true))
                    {
                        // TRUE (B)
                        Conexion = Preferences.Get("Server2", null);
                        Directorio = Preferences.Get("Directory2", null);

                    }
                    else
                    {
                        // FALSE (A)
                        Conexion = Preferences.Get("TipoConexionApp", null) + Preferences.Get("Server", null);
                        Directorio = Preferences.Get("Directory", null);

                    }

                    // Crear la Uri
                    var Uri = Conexion + "/" + Directorio + MetodoWS;

                    // Respuesta del Intento de Conexión 
                    var httpResponse = await httpClient.PostAsync(Uri, EncodedContent);

                    // Obtiene el contenido de la respuesta
                    var respuestaXml = await httpResponse.Content.ReadAsStringAsync();

                    // Content that is not XML throws and ends in the error popup.
                    var parsedDoc = XElement.Parse(respuestaXml);

                    return parsedDoc.Value;
                   
                }
                catch (Exception)
                {
                    // Unlike ConexionWebService, failures return null rather than the exception
                    // text.
                    await PopupNavigation.Instance.PushAsync(new MensajeNotificacion("E", Titulo + "\nOcurrió un problema procesando los datos. Por favor, intente nuevamente."), true);

                    return null;

                }
            }
            else
            {
                // Offline is reported here as an error rather than a warning.
                await PopupNavigation.Instance.PushAsync(new MensajeNotificacion("E", "No está conectado a internet."), true);
                return null;
            }

        }
    }
    }
