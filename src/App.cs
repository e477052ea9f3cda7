using Xamarin.Forms;

namespace WelroBex
{
    /// <summary>
    /// The start: Login once the app is registered with a server, else Startup to register it.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            EmployeeConfig.Load();
            if (EmployeeConfig.ServiceUrl != null && EmployeeConfig.ServiceUrl != "")
            {
                MainPage = new Login();
            }
            else
            {
                MainPage = new Startup();
            }
        }
    }
}
