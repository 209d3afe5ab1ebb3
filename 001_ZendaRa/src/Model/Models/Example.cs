/*
 * Top-level wrapper whose only member is the Data object.
 */
namespace ZendaRa.Model.Models
{
    public class Example
    {
        public Data data { get; set; }
    }
}
