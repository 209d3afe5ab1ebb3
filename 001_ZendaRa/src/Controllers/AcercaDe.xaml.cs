using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZendaRa.Controllers
{
    public partial class AcercaDe : ContentPage
    {
        private void Volver(object sender, EventArgs e)
        {
            // This only closes the page when it was pushed as a modal page.
            Navigation.PopModalAsync();
        }

        private void Web_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.zalnotec.com"));
        }

        public AcercaDe()
        {

            // This must run first because it creates the version and licencia labels, which are
            // null until then.
            InitializeComponent();

            string version = VersionTracking.CurrentVersion;
            string build = VersionTracking.CurrentBuild;

            // The "this." prefix is needed because the local string version hides the label field
            // of the same name. For example, version "2.1" and build "34" show as "ZendaRa
            // ver. 2.1.34".
            this.version.Text = "ZendaRa ver. " + version + "." + build;

            licencia.Text = "Welretro es un software de CONTROL DE GESTION que permite implementar íntegramente un Cuadro de Mando Integral (Balanced ScoreCard), un Plan Estratégico, un Plan Anual Operativo o cualquier otro modelo que se requiera para controlar las operaciones de todo tipo de organización, sea privada o pública, para mejorar el desempeño y la productividad. \n\n© Desarrollos Informáticos ZALNOTEC S.A. \nTodos los derechos reservados.";
        }
    }
}
