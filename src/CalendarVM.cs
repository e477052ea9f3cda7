using Xamarin.Forms;

namespace WelroBex
{
    public class CalendarVM
    {
    }

    public class CalendarXamlView : ContentView
    {
    }

    /// <summary>
    /// Shows its message as an alert over the app's main page.
    /// </summary>
    public class calealert
    {
        public calealert(string message)
        {
            Application.Current.MainPage.DisplayAlert("", message, "Ok");
        }
    }
}
