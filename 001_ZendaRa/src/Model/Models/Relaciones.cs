namespace ZendaRa.Model.Models
{
    /// <summary>
    /// Relación de un objetivo con otro objeto; la aplicación solo cuenta las listas, sin leer campos.
    /// </summary>
    public class Relaciones
    {
    }
}
