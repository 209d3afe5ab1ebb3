/*
 * Contract for one Share call that takes a name, a message string and an ImageSource.
 */
using Xamarin.Forms;

namespace ZendaRa
{
    public interface IShare
    {
        void Share(string nombre, string mensaje, ImageSource image);

    }
}
