using System;
using Xamarin.Forms;

namespace ZendaRa.CustomRenders
{
    /// <summary>
    /// WebView cuya página puede llamar a la aplicación con invokeCSharpAction(datos); la llamada
    /// llega a la acción registrada.
    /// </summary>
    public class HybridWebView : WebView
    {
        Action<string> accion;
        string uri;

        /// <summary>
        /// Dirección de la página; al asignarla se carga.
        /// </summary>
        public string Uri
        {
            get { return uri; }
            set
            {
                uri = value;
                Source = new UrlWebViewSource { Url = value };
            }
        }

        public void RegisterAction(Action<string> callback)
        {
            accion = callback;
        }

        /// <summary>
        /// La llama la plataforma cuando la página invoca invokeCSharpAction.
        /// </summary>
        public void InvokeAction(string data)
        {
            accion?.Invoke(data);
        }
    }
}
