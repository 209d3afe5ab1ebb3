/*
 * Pairs an integer Key with a string Value for one entry.
 */
using System.Windows.Input;
using Newtonsoft.Json;

namespace ZendaRa.Model
{
    public class InformacionCuantificacionRiesgo
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
