/*
 * Shows a web page in a hybrid web view and, when the page's script calls the registered action
 * with a document ID, asks the user to confirm before fetching a download path from the
 * reimbursement web service. The constructor clears the web view cache through a platform service
 * before it builds the view. The callback builds the service URL, checks connectivity and parses
 * the JSON reply. On success it hands the full file URL and the relative path to a platform
 * download manager on the main thread, and it reports failures at each stage in an alert.
 */
using System;
using System.Net.Http;

using Xamarin.Forms;
using PCLStorage;
using Newtonsoft.Json.Linq;

namespace WelroBex
{
    public class ReimAttachmentDownloadPage:ContentPage
    {
        public HybridWebView wvHybridWebview;
        public StackLayout sl;
        
        public ReimAttachmentDownloadPage(string PageTitle, string Source)
        {
            Title = PageTitle;
            try
            {
                // DependencyService resolves the platform implementation, so the cache is cleared
                // before the new web view exists and loads its source.
                IClearWebViewCache cache = DependencyService.Get<IClearWebViewCache>();
                cache.ClearWebViewCache();
                sl = new StackLayout();
                wvHybridWebview = new HybridWebView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                wvHybridWebview.Uri = Source.Trim();
                // Whatever string the web content sends through this action arrives as the
                // document ID.
                wvHybridWebview.RegisterAction(data => CallNativeFunToDownloadReimAttachment(data));
                sl.Children.Add(wvHybridWebview);

                Content = sl;
            }
            catch (System.Exception ex)
            {
                // Content is assigned only after every earlier step succeeds, so an exception here
                // leaves the page without content and shows only the alert.
                DisplayAlert("Error", ex.Message, "Ok");
            }

        }

        public async void CallNativeFunToDownloadReimAttachment(string _DocID)
        {
            // The "Yes" text sits on the accept button, so DisplayAlert returns true only when
            // the user taps "Yes", and only then does the download run.
            var answer = await DisplayAlert("Download", "Do you wish to Download ?", "Yes", "No");
            if (answer)
            {
                try
                {
                    // The docInfo value is a JSON object in which %22 is the percent-encoded
                    // double quote. For ID 7 it decodes to {"FileID":"7","DBName":"<db>"}.
                    string UrlDownload = EmployeeConfig.ServiceUrl + "Reimbursement.asmx/DownloadReimAttachedDocument?docInfo={%22FileID%22:%22" + _DocID + "%22,%22DBName%22:%22" + EmployeeConfig.DB + "%22}";
                    // Checking connectivity first means an offline device gets a plain message and
                    // no request is sent.
                    if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    {
                        using (var client = new System.Net.Http.HttpClient())
                        {
                            using (var response = await client.GetAsync(UrlDownload))
                            {
                                using (var content = response.Content)
                                {
                                    if (response.IsSuccessStatusCode == true)
                                    {
                                        string result = await content.ReadAsStringAsync();
                                        if (result != null && result.Length >= 0)
                                        {
                                            JObject jsonObj = JObject.Parse(result); // de-serialized in JOson string
                                            // Newtonsoft renders a JSON true as "True", so this
                                            // string comparison accepts the boolean form or the
                                            // string "True".
                                            string _IsSuccess = jsonObj.GetValue("Success").ToString(); // Success

                                            if (_IsSuccess == "True")
                                            {

                                                string downloadpath_ = jsonObj.GetValue("DownloadPath").ToString();

                                                // The path in the reply is relative to a temp
                                                // folder. With a ServiceUrl of
                                                // ".../HRM_APP/Services/" and a DownloadPath of
                                                // "a.pdf", this gives ".../View/temp/a.pdf", and
                                                // Replace leaves the URL unchanged if that segment
                                                // is absent.
                                                string finaldownloadpath_ = EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + downloadpath_;

                                                Device.BeginInvokeOnMainThread
                                                    (() =>
                                                    {
                                                        // The download manager receives the absolute URL
                                                        // plus the relative path, presumably as a file name.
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
                                        // A non-success HTTP status shows its reason phrase and
                                        // skips parsing.
                                        await DisplayAlert("Error", response.ReasonPhrase.ToString(), "Ok");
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
                catch (System.Exception ex)
                {
                    // Network failures, malformed JSON and missing keys such as Success or
                    // DownloadPath all end up here as one alert.
                    await DisplayAlert("Error", ex.Message, "Ok");
                }
            }
        }

    }

}
