/*
 * Asks the web service for the colour ranges of a model, type and reference, then picks the colour
 * whose range best fits a compliance value. The JSON reply is copied into the static rangos
 * collection, which is rebuilt on every call, and that collection is then scanned. Gray 808080
 * comes back when no range matches. The GraficoValorMeta application resource comes back when
 * anything throws, including a null or non-JSON reply from ConexionWebService.
 */
using ZendaRa.Model;
using ZendaRa.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace ZendaRa.Conexiones
{
    public class RangosConexion
    {
        /// <summary>
        /// Static, so every instance sees the ranges of the latest call, and the collection is
        /// replaced at the start of each ObtieneRangos.
        /// </summary>
        public static ObservableCollection<RangosViewModel> rangos { get; set; }

        /// <summary>
        /// Returns null when the key is absent, since TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        private object GetResourceValue(string keyName)
        {
            object resource;
            Application.Current.Resources.TryGetValue(keyName, out resource);
            return resource;
        }

        public async Task<Color> ObtieneRangos(string IdModelo, string Tipo, string IdReferencia, double Cumplimiento)
        {
            try
            {
                rangos = new ObservableCollection<RangosViewModel>();

                //Método a consumir web service
                string MetodoWS = "/wswelretro/wswelretro.asmx/Obtiene_Rangos_App";

                //Se empaquetan los datos para ser enviados al método
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("v_l_IdModelo", IdModelo),
                    new KeyValuePair<string, string>("v_l_IdTipo", Tipo),
                    new KeyValuePair<string, string>("v_l_IdReferencia", IdReferencia),
                });

                ConexionWebService conexion = new ConexionWebService();

                //Se consume el WEB SERVICE
                string response = await conexion.ObtieneDatos(MetodoWS, formContent, "Rangos");

                //Respuesta de Web Service
                RangosRootObject ListaRangos = JsonConvert.DeserializeObject<RangosRootObject>(response);

                // A reply without data or Rangos throws a NullReferenceException here, which ends
                // in the catch.
                int totalRangos = ListaRangos.data.Rangos.Count;

                for (int i = 0; i < totalRangos; i++)
                {
                    rangos.Add(new RangosViewModel()
                    {
                        IDMODELO = ListaRangos.data.Rangos[i].IDMODELO,
                        NOMBRE = ListaRangos.data.Rangos[i].NOMBRE,
                        DESCRIPCION = ListaRangos.data.Rangos[i].DESCRIPCION,
                        FRONTERA = ListaRangos.data.Rangos[i].FRONTERA,
                        RELACION = ListaRangos.data.Rangos[i].RELACION,
                        COLORHEXA = ListaRangos.data.Rangos[i].COLORHEXA,

                    });
                }

                // MayorMenor tracks the largest frontier matched so far by > or >= ranges, and
                // MenorMayor the smallest by < or <=. Both start at Cumplimiento, so each
                // direction's first match gets through only by the gray-colour test.
                double MayorMenor = Cumplimiento;
                double MenorMayor = Cumplimiento;
                // Gray also serves as the "nothing matched yet" marker that every directional case
                // checks.
                Color retorno = Color.FromHex("808080");

                foreach (RangosViewModel rango in rangos)
                {
                    switch (rango.RELACION)
                    {
                        //Si es Menor que "<"
                        case "<":

                            // Among < ranges the tightest upper bound wins in any order. With
                            // Cumplimiento 75, "<" 90 yellow then "<" 80 red gives yellow first,
                            // then red, because 80 <= 90.
                            if (Cumplimiento < rango.FRONTERA && (rango.FRONTERA <= MenorMayor || retorno == Color.FromHex("808080")))
                            {
                                retorno = Color.FromHex(rango.COLORHEXA);
                                MenorMayor = rango.FRONTERA;
                            }
                            break;

                        //Si es Menor igual que "<="
                        case "<=":

                            if (Cumplimiento <= rango.FRONTERA && (rango.FRONTERA <= MenorMayor || retorno == Color.FromHex("808080")))
                            {
                                retorno = Color.FromHex(rango.COLORHEXA);
                                MenorMayor = rango.FRONTERA;
                            }
                            break;

                        //Si es igual que "="
                        case "=":

                            // An exact match replaces whatever colour was chosen and leaves both
                            // bounds unchanged.
                            if (Cumplimiento == rango.FRONTERA)
                            {
                                retorno = Color.FromHex(rango.COLORHEXA);
                            }
                            break;

                        //Si es Mayor que ">"
                        case ">":

                            // After a < or <= match, MayorMenor still equals Cumplimiento, so no
                            // strict > range can pass both tests. The same holds for strict <
                            // after a > match, which makes the first direction to match decisive.
                            if (Cumplimiento > rango.FRONTERA && (rango.FRONTERA > MayorMenor || retorno == Color.FromHex("808080")))
                            {
                                retorno = Color.FromHex(rango.COLORHEXA);
                                MayorMenor = rango.FRONTERA;
                            }
                            break;

                        //Si es Mayor igual que ">="
                        case ">=":

                            // The bound test here is inclusive, so a later >= range with the same
                            // frontier replaces the earlier colour.
                            if (Cumplimiento >= rango.FRONTERA && (rango.FRONTERA >= MayorMenor || retorno == Color.FromHex("808080")))
                            {
                                retorno = Color.FromHex(rango.COLORHEXA);
                                MayorMenor = rango.FRONTERA;
                            }

                            break;
                    }

                }


                return retorno;

            }
            catch (Exception)
            {
                // Any exception in the request, the parsing or the scan yields this resource
                // colour instead of gray.
                return (Color)GetResourceValue("GraficoValorMeta");
            }
        }
    }
}
