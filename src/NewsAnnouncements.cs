/*
 * Builds the News tabs: News, Events, HRCorner and ManagementCorner, in that order.
 */
using Xamarin.Forms;

namespace WelroBex
{
	public class NewsAnnouncements :TabbedPage
	{
		public NewsAnnouncements ()
		{
			Title = "News";
			Children.Add(new News());
			Children.Add(new Events());
			Children.Add(new HRCorner());
			Children.Add(new ManagementCorner());

		}


	}
}
