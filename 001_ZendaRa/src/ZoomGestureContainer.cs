using System;
using Xamarin.Forms;

namespace ZendaRa
{
    /// <summary>
    /// Contenedor que amplía su contenido con el gesto de pellizco (sin bajar del tamaño original)
    /// y, mientras está ampliado, lo desplaza al arrastrar el dedo.
    /// </summary>
    public class ZoomGestureContainer : ContentView
    {
        double inicioX, inicioY;

        public ZoomGestureContainer()
        {
            var pellizco = new PinchGestureRecognizer();
            pellizco.PinchUpdated += Pellizco_Actualizado;
            GestureRecognizers.Add(pellizco);
            var arrastre = new PanGestureRecognizer();
            arrastre.PanUpdated += Arrastre_Actualizado;
            GestureRecognizers.Add(arrastre);
        }

        void Pellizco_Actualizado(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;
            if (e.Status == GestureStatus.Started)
            {
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // El punto bajo los dedos queda fijo mientras cambia la escala.
                double escala = Content.Scale, nueva = Math.Max(1, escala * e.Scale);
                double origenX = e.ScaleOrigin.X * Width, origenY = e.ScaleOrigin.Y * Height;
                Content.Scale = nueva;
                Mover(origenX - (origenX - Content.TranslationX) * nueva / escala,
                    origenY - (origenY - Content.TranslationY) * nueva / escala);
            }
        }

        void Arrastre_Actualizado(object sender, PanUpdatedEventArgs e)
        {
            if (Content == null || Content.Scale <= 1)
                return;
            if (e.StatusType == GestureStatus.Started)
            {
                inicioX = Content.TranslationX;
                inicioY = Content.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                Mover(inicioX + e.TotalX, inicioY + e.TotalY);
            }
        }

        /// <summary>
        /// Desplaza el contenido sin dejar bordes vacíos dentro del contenedor.
        /// </summary>
        void Mover(double x, double y)
        {
            Content.TranslationX = Math.Min(0, Math.Max(x, Width - Content.Width * Content.Scale));
            Content.TranslationY = Math.Min(0, Math.Max(y, Height - Content.Height * Content.Scale));
        }
    }
}
