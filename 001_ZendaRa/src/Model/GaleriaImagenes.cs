/*
 * Models gallery images with id, name, description, owner id, image text, timestamp, coordinates,
 * source and date. GaleriaImagenesData and GaleriaImagenesRootObject are nested in the class, so
 * the list type is referenced through GaleriaImagenes.
 */
using System.Collections.Generic;

namespace ZendaRa.Model
{
    using Newtonsoft.Json;

    public class GaleriaImagenes
    {
        public int ID
        {
            get; set;
        }
        public string Name
        {
            get; set;
        }
        public string Description
        {
            get; set;
        }
        public string IDusuario
        {
            get; set;
        }
        public string Imagen
        {
            get; set;
        }
        public string timeStamp
        {
            get; set;
        }
        /// <summary>
        /// Coordinates are strings here, unlike the doubles in ImagenesModel. Ignore leaves a null
        /// out of serialized output, and on input a JSON null leaves the property null.
        /// </summary>
        [JsonProperty("LONGITUD", NullValueHandling = NullValueHandling.Ignore)]
        public string LONGITUD
        {
            get; set;
        }
        [JsonProperty("LATITUD", NullValueHandling = NullValueHandling.Ignore)]
        public string LATITUD
        {
            get; set;
        }
        [JsonProperty("FUENTE_IMG", NullValueHandling = NullValueHandling.Ignore)]
        public string FUENTE_IMG
        {
            get; set;
        }
        [JsonProperty("FECHAIMAGEN", NullValueHandling = NullValueHandling.Ignore)]
        public string FECHAIMAGEN
        {
            get; set;
        }

        public class GaleriaImagenesData
        {
            public List<GaleriaImagenes> Imagenes { get; set; }
        }

        public class GaleriaImagenesRootObject
        {
            public GaleriaImagenesData data { get; set; }
        }
    }
}
