/*
 * Loads testXML.html from the HRM/Install folder in the app's local storage into a full-size
 * WebView, passing the service URL, company ID and employee ID as query parameters with
 * Mode=mgmtcorner. If that file is absent, the page shows an Android asset page instead. Any
 * exception during setup is shown in an alert, and Content stays unset if it happens before the
 * layout is assigned.
 */
using System;

using Xamarin.Forms;
using System.Net.NetworkInformation;
using PCLStorage;

namespace WelroBex
{
	public class ManagementCorner : ContentPage
    {
        public WebView MgmtCornerswebview;
        string rootFolder;
        public ManagementCorner()
		{
            rootFolder = FileSystem.Current.LocalStorage.Path;
            try
			{
                Title = "Management Corner";

                string pageUrl = "file://" + rootFolder + "/HRM/Install/testXML.html?PURL=" + EmployeeConfig.ServiceUrl + "&Mode=mgmtcorner&CompanyID=" + EmployeeConfig.CompId + "&EmployeeID=" + EmployeeConfig.EmpID;

                IFolder localFolder = FileSystem.Current.LocalStorage;

                // Cuts off the query string to get the bare file name:
                // ".../HRM/Install/testXML.html?PURL=..." becomes ".../HRM/Install/testXML.html",
                // and the text after its last slash is "testXML.html".
                string fUrl = pageUrl.Replace(pageUrl.Substring(pageUrl.IndexOf("?")), "");
                string fName = fUrl.Substring(fUrl.LastIndexOf("/")).Replace("/", "");

                // Blocks on the async calls; a missing HRM/Install folder is made empty, so the
                // not-found page shows, and any other failure lands in the catch below.
                IFolder folder = localFolder.CreateFolderAsync("HRM/Install", CreationCollisionOption.OpenIfExists).Result;

                ExistenceCheckResult result = folder.CheckExistsAsync(fName).Result;

                MgmtCornerswebview = new WebView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
				};
                
                // Android asset URL, used when the file is not found in local storage.
                String notFoundUrl = "file:///android_asset/FileNotFound.html";
                if (result == ExistenceCheckResult.NotFound)
                {
                 MgmtCornerswebview.Source = notFoundUrl; }
            else
            {
                MgmtCornerswebview.Source = pageUrl;
                }
            StackLayout wv = new StackLayout();
				wv.Children.Add(MgmtCornerswebview);
				Content = wv;

			}
			catch (Exception ex)
			{
				DisplayAlert("Error ",ex.Message,"Ok");
			}
		}



	}
}
