/*
 * Wraps one string value, held in the strings property, under the data property of
 * GaleriaDatosFotoUsuarioData.
 */
namespace ZendaRa.Model
{
    public class GaleriaDatosFotoUsuario
    { 
        public string strings 
        { 
            get; set; 
        }
    }

    public class GaleriaDatosFotoUsuarioData
    { 
        public GaleriaDatosFotoUsuario data 
        { 
            get; set; 
        } 
    }
}
