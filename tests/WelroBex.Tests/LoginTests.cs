using System.IO;
using System.Linq;
using AndroidHost;
using WelroBex;
using Xamarin.Forms;
using Xunit;
using static WelroBex.Tests.Phone;

namespace WelroBex.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginOpensTheGroupedMenuAndInstallsTheBundle()
        {
            // LogIn registers against database 0 as "asha" and returns only once RootPage is on
            // top, so the menu is already filled.
            RootPage root = LogIn();
            var groups = Rows<GroupedMenu>(root.menuList).ToList();
            Assert.Equal(new[] { "Personal", "Company" }, groups.Select(g => g.GroupMenuName));
            Assert.Equal(new[] { "Home", "My Calendar", "Pay Slips", "Documents", "Reimbursement" }, groups[0].Select(m => m.Title));
            Assert.Equal(new[] { "News & Events", "Notifications", "Log Out" }, groups[1].Select(m => m.Title));
            // The home entry opens the installed bundle's Home.html from local storage as a file
            // URL, with the services root passed as PURL and the company and employee ids as query
            // values.
            Assert.Equal("file://" + Storage + "/HRM/Install/Home.html?PURL=" + EmployeeConfig.ServiceUrl + "&Mode=Home&CompanyID=1&EmployeeID=101", groups[0][0].Url);

            // After login the Detail is a NavigationPage whose current page is the home page, and
            // its WebView must load exactly the Home entry's URL.
            var home = (TestPage2)((NavigationPage)root.Detail).CurrentPage;
            Assert.Equal(groups[0][0].Url, ((UrlWebViewSource)home.wv.Source).Url);
            Assert.True(File.Exists(Path.Combine(Storage, "HRM/Install/testXML.html")));
            Assert.True(File.Exists(Path.Combine(Storage, "HRM/Install/Images/logo.png")));
            // Fresh reset FileVersion_Install to "0", so "3" shows the install step recorded a
            // version; the end of this test relies on the same value.
            Assert.Equal("3", VersionConfig.FileVersion_Install);
            Assert.Equal(101, EmployeeConfig.EmpID);
            // The settings file is indented JSON, so a key and its value are separated by ": "
            // with a space.
            Assert.Contains("\"LoginUserID\": \"asha\"", File.ReadAllText(Path.Combine(Storage, "EmployeeConfig.json")));

            // The web session is opened by a posted form, not by a URL that holds the password.
            var login = Application.Current.NavigationProxy.ModalStack.OfType<Login>().Single();
            // Login stays on the modal stack under the home page, so its WebView can still be
            // read; Single fails if there are none or two.
            string form = ((HtmlWebViewSource)Named<WebView>(login, "myWebviewLogin").Source).Html;
            Assert.Contains("<form method=\"post\" action=\"" + EmployeeConfig.ServiceUrl + "Login.asmx/EmployeeLogin\">", form);
            Assert.Contains("name=\"pswd\" value=\"asha@123\"", form);

            // The profile image is written once the bundle has made HRM/Install/Images.
            TypeLogin((Login)Start(), "asha", "asha@123");
            Until(() => Top is RootPage, "the second login");
            // The saved file must hold exactly the bytes kept in EmployeeConfig.ProfImg.
            Assert.Equal(EmployeeConfig.ProfImg, File.ReadAllBytes(Path.Combine(Storage, "HRM/Install/Images/profimg.png")));

            // A bundle that can't be installed (a file stands where its folder goes) is not
            // recorded as installed, so the next login fetches it again.
            login = Register();
            // Register has already wiped storage, so the blocker is made afterwards: HRM is
            // created and a plain empty file takes the name Install.
            string blocker = Path.Combine(Directory.CreateDirectory(Path.Combine(Storage, "HRM")).FullName, "Install");
            File.WriteAllText(blocker, "");
            TypeLogin(login, "asha", "asha@123");
            Until(() => Top is RootPage, "the home page without the bundle");
            // Login still reaches the home page, but the version keeps Fresh's "0" because the
            // install failed.
            Assert.Equal("0", VersionConfig.FileVersion_Install);
            File.Delete(blocker);
            TypeLogin((Login)Start(), "asha", "asha@123");
            // The wait needs both conditions, since the install can finish after RootPage appears.
            Until(() => Top is RootPage && VersionConfig.FileVersion_Install == "3", "the bundle at the next login");
        }

        [Fact]
        public void EmptyLoginIdAndPasswordAreAskedFor()
        {
            Login login = Register();
            // A login ID of a single space counts as empty.
            TypeLogin(login, " ", "secret");
            Assert.Equal("Please Enter Login ID", Named<Label>(login, "lblLoginId").Text);
            Assert.True(Named<Label>(login, "lblLoginId").IsVisible);
            TypeLogin(login, "asha", "");
            Assert.Equal("Please Enter Password", Named<Label>(login, "lblPassword").Text);
            // Missing fields are shown only by the labels, never by an alert.
            Assert.Empty(Platform.Alerts);
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            Login login = Register();
            TypeLogin(login, "asha", "asha@124");
            // The alert text is the server's own message, and Login stays on top.
            AlertShown("alert Error: Invalid Login ID or Password [Ok]");
            Assert.Same(login, Top);
        }

        [Fact]
        public void ForgotPasswordShowsTheServersMessage()
        {
            Login login = Register();
            Label forgot = Named<Label>(login, "lbForgotPwd");
            Named<Entry>(login, "LoginId").Text = "asha";
            // The tap goes through the label's only TapGestureRecognizer; the app asks first, and
            // Answer picks the button with that text.
            forgot.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(forgot);
            AlertShown("alert : Did you forget your password ? [Yes/No]");
            Platform.Answer("Yes");
            AlertShown("alert : Your password has been sent to asha.rao@welro.example [Ok]");

            Named<Entry>(login, "LoginId").Text = "nobody";
            forgot.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(forgot);
            // This waits for any pending question rather than its text, because the earlier
            // question is still in Platform.Alerts and AlertShown would return at once.
            Until(() => Platform.HasPendingAlert, "the question");
            Platform.Answer("Yes");
            AlertShown("alert Error: Login ID nobody was not found [Ok]");

            // Nothing listens on port 1, so the request fails with the Refused alert.
            EmployeeConfig.ServiceUrl = Unreachable;
            forgot.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(forgot);
            Until(() => Platform.HasPendingAlert, "the question");
            Platform.Answer("Yes");
            AlertShown(Refused);
        }

        [Fact]
        public void MenuEntriesOpenTheirPages()
        {
            RootPage root = LogIn();
            // Open returns the navigation page's current page right after the tap, so page types
            // are checked without waiting.
            Assert.IsType<MyCalenderPage>(Open(root, "My Calendar"));
            Assert.IsType<PaySlip>(Open(root, "Pay Slips"));
            Assert.IsType<DocumentDownload>(Open(root, "Documents"));
            Assert.IsType<NewsAnnouncements>(Open(root, "News & Events"));
            var reimbursement = (ReimAttachmentDownloadPage)Open(root, "Reimbursement");
            // EndsWith skips the storage path at the front of the file URL, and Mode=MyReim picks
            // the reimbursement view.
            Assert.EndsWith("/HRM/Install/Reimbursement.html?PURL=" + EmployeeConfig.ServiceUrl + "&Mode=MyReim&CompanyID=1&EmployeeID=101", reimbursement.wvHybridWebview.Uri);
            var notifications = (NewsHybridView)Open(root, "Notifications");
            Assert.Equal("Notifications", notifications.Title);
            Assert.EndsWith("/HRM/Install/Notification.html?PURL=" + EmployeeConfig.ServiceUrl + "&tb=tab_default_1&Mode=Notification&CompanyID=1&EmployeeID=101", ((UrlWebViewSource)notifications.newswebview.Source).Url);
            Assert.IsType<TestPage2>(Open(root, "Home"));
            // Every menu tap, the last one included, leaves the flyout closed.
            Assert.False(root.IsPresented);
        }

        [Fact]
        public void LogOutReturnsToLogin()
        {
            RootPage root = LogIn();
            Open(root, "Log Out");
            Until(() => Top is Login, "Login");
            Assert.False(EmployeeConfig.IsLoggedIn);
            // Logging out clears IsLoggedIn in memory and also writes false to the settings file.
            Assert.Contains("\"IsLoggedIn\": false", File.ReadAllText(Path.Combine(Storage, "EmployeeConfig.json")));
        }
    }
}
