/*
 * Holds per-period indicator detail: model, period and indicator ids, period label, real and
 * target values, percentage, colour code and hex colour, weight, and a count of additional fields.
 * PeriodosLista.Periodos lists these rows, and PeriodosRootObject wraps the list under data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace ZendaRa.Model
{
    public class IndicadoresDetalle
    {
        public int IdModelo { get; set; }
        public int IdPeriodo { get; set; }
        public string Periodo { get; set; }
        public int IdIndicador { get; set; }
        public decimal ValorReal { get; set; }
        public decimal ValorMeta { get; set; }
        public decimal Porcentaje { get; set; }
        public int Color { get; set; }
        public string ColorHexa { get; set; }
        public double PVA_PESO { get; set; }
        public int ContCamposAdic { get; set; }
    }

    public class PeriodosLista
    {
        public List<IndicadoresDetalle> Periodos { get; set; }
    }

    public class PeriodosRootObject
    {
        public PeriodosLista data { get; set; }
    }
}
