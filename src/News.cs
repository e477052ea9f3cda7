/*
 * Shows a locally stored HTML page in a web view that fills the page, passing EmployeeConfig's
 * service URL, company ID and employee ID as query parameters with Mode=News. The constructor
 * first checks that the file exists under HRM/Install in local storage. If it is missing, the view
 * points at a bundled not-found page instead.
 */
using System;

using Xamarin.Forms;
using PCLStorage;
using System.Net.Http;
using System.IO;


namespace WelroBex
{
	public class News : ContentPage
	{
		public WebView newswebview;
		string rootFolder = PCLStorage.FileSystem.Current.LocalStorage.Path;
		public News()
		{
			try
			{
				Title = "News";
				IFolder localfolder = FileSystem.Current.LocalStorage;
				string url = "file://" + rootFolder + "/HRM/Install/testXML.html?PURL=" + EmployeeConfig.ServiceUrl +
					"&Mode=News&CompanyID=" + EmployeeConfig.CompId + "&EmployeeID=" + EmployeeConfig.EmpID;
				// Cuts everything from the first "?" so only the file path is left, e.g.
				// ".../HRM/Install/testXML.html?PURL=..." becomes ".../HRM/Install/testXML.html",
				// and name becomes "testXML.html".
				string sourceurl = url.Replace (url.Substring (url.IndexOf ("?")), String.Empty);
				string name = sourceurl.Substring (sourceurl.LastIndexOf ("/")).Replace ("/", "");
				// Blocks on the async storage calls with .Result; a missing HRM/Install is made
				// empty, so the not-found page shows, and any failure here lands in the catch below.
				var folder = localfolder.CreateFolderAsync ("HRM/Install", CreationCollisionOption.OpenIfExists).Result;
				var existence = folder.CheckExistsAsync (name).Result;
				newswebview = new WebView()
				{ 
					HorizontalOptions = LayoutOptions.FillAndExpand, 
					VerticalOptions = LayoutOptions.FillAndExpand 
				};
				var filenotexistsUrl = "file:///android_asset/FileNotFound.html";
				if (existence == ExistenceCheckResult.NotFound) {
					newswebview.Source = filenotexistsUrl;

				} else{
					newswebview.Source = url;
				}

				var wv = new StackLayout();
				wv.Children.Add(newswebview); 

				Content = wv;
			}
			catch (Exception e) {
				// The alert call is not awaited, and if this runs, Content is never set.
				DisplayAlert ("Error ", e.Message, "Ok");
			}
		}

	}
}
