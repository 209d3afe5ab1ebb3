using System;
using Xamarin.Forms;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;

namespace ZendaRa.Conexiones.Services
{
    public class CadenaConexion
    {
        /// <summary>
        /// Builds a GraphQL client on port 5000 of the chosen server, reading settings from
        /// Application.Current.Properties instead of Preferences.
        /// </summary>
        public GraphQLHttpClient ConexionServicio()
        {

            string ConexionPrueba = null;
            string UsuarioServidor;
            if (Application.Current.Properties.ContainsKey("ConexionPrueba"))
            {
                 ConexionPrueba = Application.Current.Properties["ConexionPrueba"].ToString();
            }
            else
            {
                 // A missing key means production; only the exact string "TRUE" selects the test
                 // server.
                 ConexionPrueba = "FALSE";
            }
            
            if (object.Equals(ConexionPrueba, "TRUE"))
            {
                // TRUE (B)
                UsuarioServidor = (Application.Current.Properties["Server2"].ToString());
                var Usuario = Application.Current.Properties["Directory2"].ToString();


            }
            else
            {
                // FALSE (A)
                UsuarioServidor = (Application.Current.Properties["Server"].ToString());
                var Usuario = Application.Current.Properties["Directory"].ToString();


            }


            var URIServicio = UsuarioServidor + ":5000/graphql";
            return new GraphQLHttpClient(new GraphQLHttpClientOptions { EndPoint = new Uri(URIServicio) }, new NewtonsoftJsonSerializer());
        }
    }
}
