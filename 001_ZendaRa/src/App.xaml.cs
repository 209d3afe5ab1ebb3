/*
 * At startup, copies saved settings from the Application.Properties dictionary into
 * Xamarin.Essentials Preferences, with the password going to SecureStorage instead. It then resets
 * the per-session flags, loads the theme, clears Properties and shows MenuPage. If any step
 * throws, MenuPage is still shown, but the steps after the failing one are skipped.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace ZendaRa
{
    public partial class App : Application
	{
        public App()
		{
			InitializeComponent();
			Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            // These are out targets for TryGetValue, and each is filled only when its key exists.
            Object Userx = null, PassWordx = null, Tipoconexionx = null, Serverx = null, Directoryx = null, Configuradox = null;

            try
            {
                if (Current.Properties.TryGetValue("UserName", out Userx))
                {
                    Preferences.Set("UserName", Userx.ToString());                    
                }

                // The password is kept in the secure storage, not in the preferences; one that an
                // earlier version left in the preferences is moved there.
                var claveGuardada = Preferences.Get("Password", null);
                if (claveGuardada != null)
                {
                    // Wait blocks until the write finishes, so a failed write throws before Remove
                    // runs and the preference copy is kept.
                    SecureStorage.SetAsync("Password", claveGuardada).Wait();
                    Preferences.Remove("Password");
                }

                if (Current.Properties.TryGetValue("Password", out PassWordx))
                {
                    // Because it is written second, a password found in Properties replaces the
                    // one just moved out of Preferences.
                    SecureStorage.SetAsync("Password", PassWordx.ToString()).Wait();
                }

                if (Current.Properties.TryGetValue("TipoConexionApp", out Tipoconexionx))
                {
                    Preferences.Set("TipoConexionApp", Tipoconexionx.ToString());
                }

                if (Current.Properties.TryGetValue("Server", out Serverx))
                {
                    var server = Serverx.ToString().Trim().ToLower();
                    string tipoConexion = null;

                    if (server.StartsWith("http://"))
                    {
                        server = server.Replace("http://", "");
                        tipoConexion = "http://";
                        Preferences.Set("TipoConexionApp", tipoConexion);
                    }
                    else if (server.StartsWith("https://"))
                    {
                        server = server.Replace("https://", "");
                        tipoConexion = "https://";
                        Preferences.Set("TipoConexionApp", tipoConexion);
                    }

                    Preferences.Set("Server", server);                                        
                }

                if (Current.Properties.TryGetValue("Directory", out Directoryx))
                {
                    Preferences.Set("Directory", Directoryx.ToString());                    
                }

                if (Current.Properties.TryGetValue("Configurado", out Configuradox))
                {
                    // Convert.ToBoolean throws on a value it cannot parse, which jumps to the
                    // catch and skips the session defaults and the theme.
                    Preferences.Set("Configurado", Convert.ToBoolean(Configuradox));
                }

                // These session defaults are written on every launch, whatever they held before.
                Preferences.Set("Subject", "Enviado desde ZendaRa");
                Preferences.Set("SesionActiva", false);
                Preferences.Set("PlanesDetalle", true);
                Preferences.Set("CargarNiveles", false);

                ThemeManager.LoadTheme();
                // This runs only after every key has been read, so no entry is cleared before it
                // is copied.
                Current.Properties.Clear();
                MainPage = new MenuPage();
            }
            catch (Exception)
            {
                MainPage = new MenuPage();
            }
        }

        /// <summary>
        /// The lifecycle hooks are empty, and all setup happens in the constructor.
        /// </summary>
        protected override void OnStart()
        {
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
        }
    }
}
