/*
 * App-side row for one risk. It combines text for probability, severity and state with a double
 * level, a Xamarin.Forms Color, a plan percentage and ids. The constructor fills every field, and
 * all setters stay public afterwards.
 */
namespace ZendaRa.Model.ModelsApp
{
    public class InformacionRiesgos
    {
        private string nombre;
        private string probabilidad;
        private string severidad;
        private double nivelriesgo;
        private Xamarin.Forms.Color color;
        /// <summary>
        /// Id is a string while Idmodelo and Idriesgo are integers, so one record carries a text id
        /// alongside the two numeric keys.
        /// </summary>
        private string id;
        private string estado;
        private double porce_planes;
        private int idmodelo;
        private int idriesgo;

        public string Nombre { get => nombre; set => nombre = value; }
        public string Probabilidad { get => probabilidad; set => probabilidad = value; }
        public string Severidad { get => severidad; set => severidad = value; }
        public double Nivelriesgo { get => nivelriesgo; set => nivelriesgo = value; }
        public Xamarin.Forms.Color Color { get => color; set => color = value; }
        public string Id { get => id; set => id = value; }
        public string Estado { get => estado; set => estado = value; }
        public double Porce_planes { get => porce_planes; set => porce_planes = value; }
        public int Idmodelo { get => idmodelo; set => idmodelo = value; }
        public int Idriesgo { get => idriesgo; set => idriesgo = value; }

        /// <summary>
        /// The parameter porce sets Porce_planes. Every other argument sets the property with the
        /// matching name, in the order listed.
        /// </summary>
        public InformacionRiesgos(string nombre, string probabilidad, string severidad, double nivelriesgo, Xamarin.Forms.Color color,
            string id, string estado, double porce, int idmodelo, int idriesgo)
        {
            Nombre = nombre;
            Probabilidad = probabilidad;
            Severidad = severidad;
            Nivelriesgo = nivelriesgo;
            Color = color;
            Id = id;
            Estado = estado;
            Porce_planes = porce;
            Idmodelo = idmodelo;
            Idriesgo = idriesgo;
        }
    }
}
