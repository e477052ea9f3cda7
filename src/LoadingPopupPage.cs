/*
 * A popup page whose whole content is a running activity indicator centred both ways, so showing
 * it covers the screen with a busy spinner.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace WelroBex
{
    public class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            Content = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
