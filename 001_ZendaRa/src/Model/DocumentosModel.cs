/*
 * Describes document rows with id, path, name, saved flags, version and optional file content,
 * plus display fields for a list. DocumentosRootObject holds DocumentosData, which holds the
 * Documentos list.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace ZendaRa.Model
{
    public class DocumentosModel
    {
        public int DOC_IDDOCUMENTO
        {
            get; set;
        }
        public string RUTA
        {
            get; set;
        }
        public string NOMBRE
        {
            get; set;
        }
        public bool DOC_GUARDADO
        {
            get; set;
        }
        /// <summary>
        /// Typed as object, so it accepts whatever value type arrives, and callers must check its
        /// runtime type before using it.
        /// </summary>
        public object DOC_VERSION
        {
            get; set;
        }
        public int GUARDADO
        {
            get; set;
        }
        public int DOC_IDREFERENCIA
        {
            get; set;
        }
        /// <summary>
        /// NullValueHandling.Ignore makes Newtonsoft omit BIN_ARCHIVO when it is null on output,
        /// and skip a JSON null on input.
        /// </summary>
        [JsonProperty("BIN_ARCHIVO", NullValueHandling = NullValueHandling.Ignore)]
        public string BIN_ARCHIVO
        {
            get; set;
        }
        public string IconSource
        {
            get; set;
        }
        /// <summary>
        /// Color de fondo del elemento en la lista.
        /// </summary>
        public string ColorHexa
        {
            get; set;
        }
    }

    public class DocumentosData
    {
        public List<DocumentosModel> Documentos
        {
            get; set;
        }
    }

    public class DocumentosRootObject
    {
        public DocumentosData data
        {
            get; set;
        }
    }
}
