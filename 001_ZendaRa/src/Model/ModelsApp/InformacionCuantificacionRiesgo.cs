/*
 * Simple pair holding an integer Key and a string Value.
 */
using ZendaRa.Model.Models;

namespace ZendaRa.Model.ModelsApp
{
    public class InformacionCuantificacionRiesgo
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
