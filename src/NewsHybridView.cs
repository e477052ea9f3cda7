/*
 * Shows a URL given by the caller in a web view that fills a stack layout, using the caller's text
 * as the page title.
 */
using Xamarin.Forms;
using PCLStorage;
namespace WelroBex
{
	public class NewsHybridView:ContentPage
	{
		public WebView newswebview;
		public NewsHybridView (string Url,string TitleNews)
		{
			Title = TitleNews;

			newswebview = new WebView()
			{ 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand,
				Source = Url 
			};

			var wv = new StackLayout();
			wv.Children.Add(newswebview); 
			Content = wv;

		}
	}
}
