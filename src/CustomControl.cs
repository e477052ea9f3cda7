/*
 * Thin subclasses of Xamarin.Forms controls, of which only ExtLabel changes anything, plus two
 * pages that show a locally installed HTML file in a WebView. Each page builds a file URL under
 * local storage with the service URL, company and employee IDs from EmployeeConfig as query
 * parameters. It strips the query to get the file name and checks for that file in HRM/Install. It
 * then loads the file or a bundled not-found page. All of this runs synchronously in the
 * constructor, and any exception becomes an alert.
 */
using PCLStorage;
using System;
using Xamarin.Forms;

namespace WelroBex
{
    #region diff web label tabbed calendar

    public class ExtLabel: Label
    {
        public ExtLabel()
        {
            // Sets the label's size to the platform's default named font size, so labels match
            // native text.
            FontSize = Device.GetNamedSize(NamedSize.Default, this);
        }
    }

    /// <summary>
    /// Adds nothing to Entry yet, and the same goes for the other empty subclasses below.
    /// </summary>
    public class ExtEntry : Entry
    {
        public ExtEntry()
        {

        }
    }

    public class ExtButton : Button
    {
        public ExtButton()
        {

        }
    }

    public class CircularProgressControl : ProgressBar
    {
        public CircularProgressControl()
        {

        }
    }

    public class ExtTab : TabbedPage
    {
        public ExtTab()
        {

        }
    }        

    public class ExtDatePicker : DatePicker
    {
        public ExtDatePicker()
        {

        }
    }

    public class ExtImageCircle : Image
    {
        public ExtImageCircle()
        {

        }
    }

    public class ExtWebView : WebView
    {
        public ExtWebView()
        {

        }
    }

    public class ExtPicker : Picker
    {
        public ExtPicker()
        {

        }
    }

    public class ExtSwitch : Switch
    {
        public ExtSwitch()
        {

        }
    }
    #endregion

    #region Events web screen

    public class Events : ContentPage
    {
        /// <summary>
        /// Public so code holding the page can reach the web view.
        /// </summary>
        public WebView eventswebview;
        private string rootFolder;

        public Events()
        {
            rootFolder = FileSystem.Current.LocalStorage.Path;
            try
            {
                Title = "Events";
                IFolder localFolder = FileSystem.Current.LocalStorage;

                string strProxyUrl = "file://" + rootFolder + "/HRM/Install/testXML.html?PURL=" + EmployeeConfig.ServiceUrl + "&Mode=Events&CompanyID=" + EmployeeConfig.CompId + "&EmployeeID=" + EmployeeConfig.EmpID;
                // Cuts the query off by removing everything from the first "?", e.g.
                // ".../HRM/Install/testXML.html?PURL=..." becomes ".../HRM/Install/testXML.html".
                string baseURL_Base = strProxyUrl.Replace(strProxyUrl.Substring(strProxyUrl.IndexOf("?")), "");
                // Keeps only the part after the last "/", giving "testXML.html" for the example
                // above.
                string fileName = baseURL_Base.Substring(baseURL_Base.LastIndexOf("/")).Replace("/", "");

                // Blocks on the storage calls so the page is built within the constructor. A
                // missing HRM/Install is made empty, so the not-found page shows.
                IFolder installFolder = localFolder.CreateFolderAsync("HRM/Install", CreationCollisionOption.OpenIfExists).Result;
                ExistenceCheckResult existence = installFolder.CheckExistsAsync(fileName).Result;
                eventswebview = new WebView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,                    
                };
                // Points at a page bundled in the Android app's asset folder rather than in local
                // storage.
                string notFoundUrl = "file:///android_asset/FileNotFound.html";

                // Only NotFound selects the fallback, so a folder with the same name still takes
                // the else branch and loads the full URL.
                if (existence == ExistenceCheckResult.NotFound)
                {
                    eventswebview.Source = notFoundUrl;
                }
                else
                {
                    // Loads the full URL with its query string, so the HTML page can read the mode
                    // and IDs from it.
                    eventswebview.Source = strProxyUrl;
                }

                StackLayout wv = new StackLayout();
                wv.Children.Add(eventswebview);

                Content = wv;
            }
            catch (Exception ex)
            {
                // The alert is started without awaiting, and if the failure came before the
                // Content assignment, the page is left without content.
                DisplayAlert("Error ", ex.Message, "Ok");
            }
        }
    }
    #endregion


    #region HRCorner web screen

    /// <summary>
    /// Same flow as Events, differing only in the title, the Mode value and the field name.
    /// </summary>
    public class HRCorner : ContentPage
    {

        public WebView HRCornerswebview;
        private string rootFolder;

        public HRCorner()
        {
            rootFolder = FileSystem.Current.LocalStorage.Path;
            try
            {
                Title = "HR Corner";
                IFolder localFolder = FileSystem.Current.LocalStorage;

                // Mode=HRCorner is the only query value that differs from the Events page.
                string strProxyUrl = "file://" + rootFolder + "/HRM/Install/testXML.html?PURL=" + EmployeeConfig.ServiceUrl + "&Mode=HRCorner&CompanyID=" + EmployeeConfig.CompId + "&EmployeeID=" + EmployeeConfig.EmpID;
                string baseURL_Base = strProxyUrl.Replace(strProxyUrl.Substring(strProxyUrl.IndexOf("?")), "");
                string fileName = baseURL_Base.Substring(baseURL_Base.LastIndexOf("/")).Replace("/", "");
                
                // Opens or creates the same HRM/Install folder as Events, so both pages look for
                // the same file.
                IFolder installFolder = localFolder.CreateFolderAsync("HRM/Install", CreationCollisionOption.OpenIfExists).Result;
                ExistenceCheckResult existence = installFolder.CheckExistsAsync(fileName).Result;

                HRCornerswebview = new WebView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                string notFoundUrl = "file:///android_asset/FileNotFound.html";

                // As in Events, a folder found under that name does not trigger the fallback page.
                if (existence == ExistenceCheckResult.NotFound)
                {
                    HRCornerswebview.Source = notFoundUrl;
                }
                else
                {
                    HRCornerswebview.Source = strProxyUrl;
                }
                StackLayout wv = new StackLayout();
                wv.Children.Add(HRCornerswebview);

                Content = wv;
            }
            catch (Exception ex)
            {
                DisplayAlert("Error ", ex.Message, "Ok");
            }
        }
    }
    #endregion
}
