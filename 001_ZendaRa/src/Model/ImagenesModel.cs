/*
 * Models image records with owner, image text, timestamp, numeric coordinates, source and date.
 * ImagenesModelRootObject wraps ImagenesModelData, which holds the Imagenes list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendaRa.Model
{
    public class ImagenesModel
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
        /// LONGITUD and LATITUD are doubles, so Ignore matters on input. A JSON null is skipped
        /// instead of failing conversion and leaves 0, so an image with no location reads as 0, 0.
        /// </summary>
        [JsonProperty("LONGITUD", NullValueHandling = NullValueHandling.Ignore)]
        public double LONGITUD
        {
            get; set;
        }
        [JsonProperty("LATITUD", NullValueHandling = NullValueHandling.Ignore)]
        public double LATITUD
        {
            get; set;
        }
        public string FUENTE_IMG
        {
            get; set;
        }
        public string FECHAIMAGEN
        {
            get; set;
        }
    }

    public class ImagenesModelData
    {
        public List<ImagenesModel> Imagenes
        {
            get; set;
        }
    }

    public class ImagenesModelRootObject
    {
        public ImagenesModelData data
        {
            get; set;
        }
    }
}
