using System;
using Xamarin.Essentials;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;

namespace ZendaRa.Conexiones.Services
{
    public class CadenaConexion
    {
        /// <summary>
        /// Builds a GraphQL client on port 5000 of the chosen server.
        /// </summary>
        public GraphQLHttpClient ConexionServicio()
        {

            string Servidor;
            // The settings live in Preferences (App moves them out of Application.Properties at
            // start), as ConexionWebService reads them: the demo server's address carries its
            // scheme, the configured one takes TipoConexionApp.
            if (Preferences.Get("ConexionPrueba", false))
            {
                // TRUE (B)
                Servidor = Preferences.Get("Server2", null);
            }
            else
            {
                // FALSE (A)
                Servidor = Preferences.Get("TipoConexionApp", null) + Preferences.Get("Server", null);
            }

            var URIServicio = Servidor + ":5000/graphql";
            return new GraphQLHttpClient(new GraphQLHttpClientOptions { EndPoint = new Uri(URIServicio) }, new NewtonsoftJsonSerializer());
        }
    }
}
