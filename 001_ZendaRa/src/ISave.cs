/*
 * Contract taking a filename, content type and MemoryStream, and returning an awaitable Task.
 */
using System.IO;
using System.Threading.Tasks;

public interface ISave
{
    Task SaveAndView(string filename, string contentType, MemoryStream stream);
}
