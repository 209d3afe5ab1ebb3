/*
 * Posts form content to a web-service method on the server chosen in Preferences and returns the
 * response body as a string. When the device reports no connection, it shows a warning popup and
 * returns null. Any failure during the request shows an error popup titled with Titulo and returns
 * the exception's text. RangosConexion calls it and parses the result as JSON.
 */
using ZendaRa.PopUps;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZendaRa.Conexiones
{
    public class ConexionWebService
    {
        /// <summary>
        /// Titulo only labels the error popup. MetodoWS is appended directly after the directory,
        /// so it must begin with a slash.
        /// </summary>
        public async Task<string> ObtieneDatos(string MetodoWS, HttpContent Formcontent, string Titulo)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    HttpClient httpClient = new HttpClient()
                    {
                        Timeout = TimeSpan.FromSeconds(45), //45 Segundos Limite de Espera
                    };

                    string Conexion, Directorio;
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
                    string Uri = Conexion + "/" + Directorio + MetodoWS;

                    // Respuesta de la Conexión
                    var httpResponse = await httpClient.PostAsync(Uri, Formcontent);

                    // Lanza un error si la respuesta no se completo con un 200
                    httpResponse.EnsureSuccessStatusCode();

                    // Se obtiene la respuestan
                    var Response = await httpResponse.Content.ReadAsStringAsync();

                    //Retorno de Respuesta     
                    return Response;
                }
                catch (Exception ex)
                {
                    // A non-2xx status from EnsureSuccessStatusCode, a timeout past 45 seconds or
                    // an unreachable host all land here.
                    await PopupNavigation.Instance.PushAsync(new MensajeNotificacion("E", Titulo + "\nOcurrió un problema procesando los datos."), true);
                    // Here callers get the exception text rather than null, so anything that
                    // parses the result receives a non-JSON string.
                    return ex.ToString();
                }
                
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new MensajeNotificacion("W", "No está conectado a internet."), true);
                return null;
            }

        }
    }
}
