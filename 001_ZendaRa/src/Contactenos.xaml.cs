/*
 * Backs a contact page that opens a website, dials a phone number when the device can place calls,
 * and emails a form. Enviar_Correo disables the send control and validates name and address. It
 * then builds a plain-text body from app version, device data and every form field, sends it over
 * SMTP on port 587 with SSL, and shows a MensajeNotificacion popup with the result. The control is
 * turned back on after validation failure, success or an exception, and the fields are cleared
 * only on success.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using ZendaRa.PopUps;


namespace ZendaRa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Contactenos : ContentPage
	{
		private void Web_Clicked(object sender, EventArgs e)
		{
			Device.OpenUri(new Uri("https://www.empresa.example"));
		}

		private void Hacer_Llamada(object sender, EventArgs e)
		{
			var phoneDialer = Plugin.Messaging.CrossMessaging.Current.PhoneDialer;
			// If the dialer reports no call support, a warning popup with code "W" is pushed
			// instead of dialing.
			if (phoneDialer.CanMakePhoneCall)
				phoneDialer.MakePhoneCall("+50620000000");
			else {
				PopupNavigation.PushAsync(new MensajeNotificacion("W", "No es posible realizar llamadas desde su dispositivo."));
			}
		}

		private async void Enviar_Correo(object sender, EventArgs e)
		{
			// Disabled at once so a second tap cannot start another send while this one runs; the
			// branches below turn it back on.
			sfCorreo.IsEnabled = false;
			var patronCorreo = "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$";
			var esNombreVacio = false;
			var esCorreoVacio = false;

			// Whitespace-only input counts as empty, so a name of "   " shows MensajeNombre just
			// as null does.
			if (string.IsNullOrWhiteSpace(Nombre.Text))
			{
				MensajeNombre.IsVisible = true;
				esNombreVacio = true;
				sfCorreo.IsEnabled = true;
				sfCorreo.Text = "Enviar formulario";
			}
			else {
				MensajeNombre.IsVisible = false;
				esNombreVacio = false;
			}

			// A blank address short-circuits before the regex runs, so ToLower never sees null;
			// lowercasing means uppercase letters alone never cause a rejection.
			if (string.IsNullOrWhiteSpace(Correo.Text) || !Regex.IsMatch(Correo.Text.ToLower(), patronCorreo))
			{
				MensajeCorreo.IsVisible = true;
				esCorreoVacio = true;
				sfCorreo.IsEnabled = true;
				sfCorreo.Text = "Enviar formulario";
			}
			else {
				MensajeCorreo.IsVisible = false;
				esCorreoVacio = false;
			}

			// Both checks have already run, so an invalid name and an invalid address each show
			// their own message in the same pass.
			if (!esNombreVacio && !esCorreoVacio) {
				try
				{
					await PopupNavigation.PushAsync(new MensajeNotificacion("N", "Enviando mensaje, por favor espere."));
                    var VersionApp = VersionTracking.CurrentVersion;
                    var VersionBuild = VersionTracking.CurrentBuild;
                    var Dispositivo = DeviceInfo.Model;
                    var Fabricante = DeviceInfo.Manufacturer;
                    var VersionOS = DeviceInfo.VersionString;
					var body = "Versión de Welretro: " + VersionApp;
					body = body + "\nBuild: " + VersionBuild;
					body = body + "\nDispositivo: " + Dispositivo;
					body = body + "\nFabricante: " + Fabricante;
					body = body + "\nVersión OS: " + VersionOS;
					body = body + "\nNombre: " + Nombre.Text;
					body = body + "\nCorreo: " + Correo.Text;
					body = body + "\nTeléfono: " + Telefono.Text;
					body = body + "\nInstitución: " + Empresa.Text;
					body = body + "\nPaís: " + Pais.Text;
					body = body + "\nMensaje: " + MensajeAEnviar.Text;
					var mensajeCorreo = new MailMessage();
					var clienteSmtp = new SmtpClient("mail.empresa.example");
					// The sender is the visitor's lowercased address, while authentication below
					// uses a fixed account.
					mensajeCorreo.From = new MailAddress(Correo.Text.ToLower());
					mensajeCorreo.To.Add("mobile@empresa.example");
					mensajeCorreo.Subject = "Enviado desde Contáctenos de ZendaRa";
					mensajeCorreo.Body = body;
					clienteSmtp.Port = 587;
					clienteSmtp.Host = "mail.empresa.example";
					clienteSmtp.EnableSsl = true;
					clienteSmtp.UseDefaultCredentials = false;
					clienteSmtp.Credentials = new NetworkCredential("mobile@empresa.example", "SMTP_PASSWORD");
					// Send blocks until the SMTP exchange ends; any exception, such as a rejected
					// sender or a network failure, goes to the catch, which shows the "E" popup
					// and leaves the entered text in place.
					clienteSmtp.Send(mensajeCorreo);
					MensajeNombre.IsVisible = false;
					MensajeCorreo.IsVisible = false;
					var mensajeNotificacion = new MensajeNotificacion("S", "Mensaje enviado con éxito.");
					await Navigation.PushPopupAsync(mensajeNotificacion);
					// Fields are cleared only after the success popup has been pushed.
					Nombre.Text = "";
					Correo.Text = "";
					Telefono.Text = "";
					Empresa.Text = "";
					Pais.Text = "";
					MensajeAEnviar.Text = "";
					sfCorreo.IsEnabled = true;
				}
				catch (Exception)
				{
					var mensajeNotificacion = new MensajeNotificacion("E", "No fue posible enviar el mensaje");
					await Navigation.PushPopupAsync(mensajeNotificacion);
					sfCorreo.IsEnabled = true;
				}
			}
		}
		public Contactenos()
		{
			InitializeComponent();
		}
	}
}
