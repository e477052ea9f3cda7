/*
 * Builds the home page from EmployeeConfig.MenuListData, which must already hold at least one
 * group with at least one entry. Each JSON group becomes a GroupedMenu filled from its "Menus"
 * array, and a grouped ListView of these forms the master. A tapped row's Value code is mapped to
 * a page by PageFor, which then replaces the detail. LogOut is handled apart: it clears
 * IsLoggedIn, saves the settings and pops the top modal page.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace WelroBex
{
    /// <summary>
    /// The home page: the menu groups that the login brought as the master, and the page of the
    /// chosen entry as the detail, the first entry's page at first.
    /// </summary>
    public class RootPage : MasterDetailPage
    {
        public ListView menuList;

        public RootPage()
        {
            ObservableCollection<GroupedMenu> groups = new ObservableCollection<GroupedMenu>();
            // Each group needs a "GroupMenuName" key and a "Menus" key holding an array. A missing
            // key or a non-array makes this constructor throw.
            for (int i = 0; i < EmployeeConfig.MenuListData.Count; i++)
            {
                JArray menus = (JArray)EmployeeConfig.MenuListData[i]["Menus"];
                GroupedMenu group = new GroupedMenu
                {
                    GroupMenuName = EmployeeConfig.MenuListData[i]["GroupMenuName"].ToString(),
                    Menus = menus.ToString()
                };
                // This MenuListData is a type built from the array and enumerated for its items,
                // not the EmployeeConfig property of the same name.
                foreach (MenuItem item in new MenuListData(menus))
                {
                    group.Add(item);
                }
                groups.Add(group);
            }

            // Each row binds Title and IconSource from its MenuItem onto the cell that MenuCell
            // creates.
            DataTemplate cell = new DataTemplate(typeof(MenuCell));
            cell.SetBinding(TextCell.TextProperty, "Title");
            cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
            menuList = new ListView
            {
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("GroupMenuName"),
                ItemsSource = groups,
                ItemTemplate = cell
            };
            menuList.ItemTapped += MenuList_ItemTapped;

            Master = new ContentPage { Title = "Menu", Content = menuList };
            // With no groups, or an empty first group, indexing throws. The first entry should
            // also map to a page, since PageFor can return null.
            Detail = new NavigationPage(PageFor(groups[0][0]));
        }

        /// <summary>
        /// The page of a menu entry, by its code as MenuListData matches codes; null for LogOut.
        /// </summary>
        Page PageFor(MenuItem item)
        {
            // Matching ignores case, so a code of "PaySlip" opens PaySlip. A null Value throws
            // here.
            switch (item.Value.ToLower())
            {
                case "logout":
                    return null;
                case "att":
                    return new MyCalenderPage();
                case "payslip":
                    return new PaySlip();
                case "documents":
                    return new DocumentDownload();
                case "news":
                    return new NewsAnnouncements();
                case "reimbursement":
                    return new ReimAttachmentDownloadPage(item.Title, item.Url);
                case "notification":
                    return new NewsHybridView(item.Url, item.Title);
                default:
                    // An unknown code with a Url opens a generic page for that Url. Without a Url
                    // it gives null, and a tap then only closes the menu.
                    return item.Url == null ? null : new TestPage2(item.Title, item.Url);
            }
        }

        async void MenuList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            MenuItem item = (MenuItem)e.Item;
            // LogOut is handled before PageFor, which gives null for it.
            if (item.Value.ToLower() == "logout")
            {
                EmployeeConfig.IsLoggedIn = false;
                EmployeeConfig.Save();
                // Returning here leaves IsPresented untouched, because this page is leaving the
                // screen.
                await Navigation.PopModalAsync();
                return;
            }
            Page page = PageFor(item);
            if (page != null)
            {
                Detail = new NavigationPage(page);
            }
            // The menu closes after every other tap, even when no page was found.
            IsPresented = false;
        }
    }
}
