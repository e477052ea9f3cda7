/*
 * Shows a titled page that loads a given source into a WebView inside a vertical ScrollView. The
 * StackLayout holding that WebView is kept as a field so a click handler can append another
 * WebView, and a focus handler can run script in the current one. CallNativeFun asks for
 * confirmation, requests a document's download path from the reimbursement service, and passes the
 * resulting link to the platform download service.
 */
using System;
using Xamarin.Forms;
using System.Net.Http;
using System.IO;
using PCLStorage;
using Newtonsoft.Json.Linq;
using Android;
namespace WelroBex
{
    public class TestPage2 : ContentPage
    {
        string rootFolder;
       public  WebView wv;

        public StackLayout sl;

        public TestPage2(string PageTitle, string Source)
        {
            rootFolder = FileSystem.Current.LocalStorage.Path;
            Title = PageTitle;

            try
            {
                // The fixed height request gives the WebView a definite size inside the vertical
                // ScrollView built below.
                wv = new WebView
                {
                    Source = Source,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1300
                };
                Grid gvCustom = new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } },
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } },
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,

                };

                // Build the page.

    
                sl = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {                       
                        wv
                    }
                };

                // Keeping sl in a field lets Btn_Clicked add further WebViews to it after
                // construction.
                Content = new ScrollView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = ScrollOrientation.Vertical,
                    Content = sl
                };

            }
            catch(Exception e)
            {
                // A constructor cannot await, so this alert is started and construction finishes
                // without waiting for it.
                DisplayAlert("Error", e.Message, "Ok");
            }
        }
        private void Wv_Focused(object sender, FocusEventArgs e)
        {
            // Runs a page script function named topFunction in whatever page wv currently shows;
            // nothing comes back to C#.
            this.wv.Eval("topFunction()");
        }

        private void Btn_Clicked(object sender, EventArgs e)
        {
            string path = "http://203.0.113.10/MaterialDesignTest/ApproveReimbursement.html?PURL=http://mobile1.example/EasyPayMobile/HRM_APP/Services/";

            // This replaces the wv field, so Wv_Focused then acts on the new WebView, while the
            // first one stays in sl.
            wv = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            wv.Source = path.Trim();
            sl.Children.Add(wv);
        }

        public async void CallNativeFun(String _DocID)
        {
            // DisplayAlert returns true for the accept button, here "Yes", so the download runs
            // only when the user taps "Yes".
            var answer = await DisplayAlert("Download", "Do you wish to Download ?", "Yes", "No");
            if (answer)
            {

                try
                {
                    // docInfo is JSON with quotes written as %22, the same form
                    // Methods.CreateServiceParams builds; document ID 5 gives
                    // {%22FileID%22:%225%22,%22DBName%22:%22 followed by EmployeeConfig.DB and
                    // %22}.
                    string UrlDownload = EmployeeConfig.ServiceUrl +
                                            "Reimbursement.asmx/DownloadReimAttachedDocument?docInfo={%22FileID%22:%22" +
                                            _DocID + "%22,%22DBName%22:%22" + EmployeeConfig.DB + "%22}";



                    // Connectivity is checked first, so no request is sent while offline and the
                    // user sees a message instead.
                    if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    {
                        using (var client = new HttpClient())
                        {
                            using (var response = await client.GetAsync(UrlDownload))
                            {
                                using (HttpContent content = response.Content)
                                {
                                    if (response.IsSuccessStatusCode)
                                    {
                                        string result = await content.ReadAsStringAsync();
                                        if (result != null && result.Length >= 0)
                                        {
                                            JObject jsonObj = JObject.Parse(result);
                                            // Json.NET renders a boolean true as "True", so this
                                            // matches Success set to true; a missing key makes
                                            // GetValue return null and ToString throw, which ends
                                            // in the catch below.
                                            string _IsSuccess = jsonObj.GetValue("Success").ToString();
                                            if (_IsSuccess == "True")
                                            {
                                               string downloadpath_ =jsonObj.GetValue("DownloadPath").ToString();

                                                // For ServiceUrl X/HRM_APP/Services/ and
                                                // DownloadPath a.pdf, the link becomes
                                                // X/View/temp/a.pdf.
                                                string finaldownloadpath_ = EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + downloadpath_;
                                                // The platform download is started on the main
                                                // thread, and its bool result is not used.
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    DependencyService.Get<IDownloadManager>().Download(finaldownloadpath_, downloadpath_);
                                                });
                                           }
                                            else
                                            {
                                                await DisplayAlert("Error", jsonObj.GetValue("Error").ToString(), "Ok");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any non-success HTTP status gets this generic message
                                        // and the body is not read.
                                        await DisplayAlert("Error", "Invalid Response", "Ok");
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Please Check your Internet Connection", "Ok");
                    }
                }
                catch (Exception ex)
                {
                    // Network, parsing and missing-key failures all end here with the exception's
                    // own message.
                    await DisplayAlert("Error", ex.Message, "Ok");



                }
        }
        }
    }
    public class proImage
    {
        public string _img
        {
            get;
            set;
        }
    }
}
