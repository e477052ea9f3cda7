using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using AndroidHost;
using WelroBex;
using WelroBex.Models;
using WelroBex.CustomControls;
using XamForms.Controls;
using Xamarin.Forms;
using Xunit;
using static WelroBex.Tests.Phone;

namespace WelroBex.Tests
{
    public class ModuleTests
    {
        /// <summary>
        /// Downloads land in the Download folder of the app's local storage, e.g.
        /// Storage/Download/asha_November-2026.pdf.
        /// </summary>
        static string Downloaded(string name) => Path.Combine(Storage, "Download", name);

        /// <summary>Waits until the page shows only a label with this text.</summary>
        static void ShowsOnly(ContentPage page, string text)
        {
            // A StackLayout with other than one child, or a child that is not a Label, throws out
            // of the wait instead of waiting further.
            Until(() => page.Content is StackLayout list && ((Label)list.Children.Single()).Text == text, text);
        }

        [Fact]
        public void PaySlipsListSearchAndDownload()
        {
            RootPage root = LogIn();
            var page = (PaySlip)Open(root, "Pay Slips");
            // The list field stays null until the fetch has finished and the page has built its
            // ListView.
            Until(() => page.lstviewPayslip != null, "the pay slips");
            var rows = Rows<PaySlip.PayslipEntity>(page.lstviewPayslip).ToList();
            // Rows come in the server's order, so rows[2] is November, the slip that is tapped
            // below.
            Assert.Equal(new[] { "September-2026", "October-2026", "November-2026" }, rows.Select(r => r.MonthValName));
            Assert.Equal("67100", rows[2].NetPay);

            // Each text change filters by month name regardless of case, so "oct" keeps
            // October-2026, and empty text brings back all three.
            page.Search.Text = "oct";
            Assert.Equal(new[] { "October-2026" }, Rows<PaySlip.PayslipEntity>(page.lstviewPayslip).Select(r => r.MonthValName));
            page.Search.Text = "";
            Assert.Equal(3, Rows<PaySlip.PayslipEntity>(page.lstviewPayslip).Count());

            // Row 2 (November) is tapped; after Yes the page makes wvPaySlip, whose URL carries
            // that row's month values and payment ids.
            page.lstviewPayslip.NotifyRowTapped(2, null);
            Until(() => Platform.HasPendingAlert, "the download question");
            Platform.Answer("Yes");
            Until(() => page.wvPaySlip != null, "the pay slip page");
            Assert.Contains("/HRM/Install/Payslip.html?PURL=" + EmployeeConfig.ServiceUrl + "&SMonthVal=2026-11&SMonthValName=November-2026&DisplayPaymentID=1&SalaryPaymentID=70003", page.wvPaySlip.Uri);

            // What Payslip.html does: ask the pay slip endpoint and pass its reply on.
            string reply = new HttpClient().GetStringAsync(EmployeeConfig.ServiceUrl + "PaySlip.asmx/DownloadPaySlip?payData={%22SalaryPaymentID%22:%2270003%22}").Result;
            // Handing the reply to the web view's action makes the page save it as a file named
            // from the login ID and month name; "%PDF" is the start of every PDF file.
            page.wvPaySlip.InvokeAction(reply);
            Assert.StartsWith("%PDF", File.ReadAllText(Downloaded("asha_November-2026.pdf")));

            // The failed fetch's alert shows on the main thread, which the fetch doesn't block.
            EmployeeConfig.ServiceUrl = Unreachable;
            // The pay slip page is opened again with the server unreachable, so its fetch fails.
            var offline = (PaySlip)Open(root, "Pay Slips");
            AlertShown(Refused);
            ShowsOnly(offline, "You have no Pay Slips");
        }

        [Fact]
        public void DocumentsListAndSearch()
        {
            RootPage root = LogIn();
            var page = (DocumentDownload)Open(root, "Documents");
            Until(() => page.lstviewDownloadTopics != null, "the documents");
            // Groups come in the server's order: Policies with two items, Links whose first item
            // is a link, then My Documents whose first item is personal.
            var groups = Rows<GroupedDocument>(page.lstviewDownloadTopics).ToList();
            Assert.Equal(new[] { "Policies", "Links", "My Documents" }, groups.Select(g => g.DocGroupName));
            Assert.Equal(new[] { "Leave Policy", "Holiday List 2026" }, groups[0].Select(d => d.DocItemName));
            Assert.True(groups[1][0].IsLink);
            Assert.True(groups[2][0].IsPersonal);

            // Typing keeps only groups with a matching item name, so "form" leaves just My
            // Documents.
            page.Search.Text = "form";
            Assert.Equal(new[] { "My Documents" }, Rows<GroupedDocument>(page.lstviewDownloadTopics).Select(g => g.DocGroupName));

            // Only the search button looks at the descriptions.
            page.Search.Text = "carry-over";
            Assert.Empty(Rows<GroupedDocument>(page.lstviewDownloadTopics));
            // The search button also matches descriptions, and "carry-over" is found only under
            // Policies.
            page.Search.OnSearchButtonPressed();
            Assert.Equal(new[] { "Policies" }, Rows<GroupedDocument>(page.lstviewDownloadTopics).Select(g => g.DocGroupName));

            // The spinner turns while the list is fetched, and a failed fetch's alert shows.
            EmployeeConfig.ServiceUrl = Unreachable;
            var offline = (DocumentDownload)Open(root, "Documents");
            // This is checked right after Open, before any pumping, while the spinner is still the
            // page's content.
            Assert.Same(offline.cp.Parent, offline.Content);
            AlertShown(Refused);
            ShowsOnly(offline, "You have no Documents");
        }

        [Fact]
        public void DocumentsOpenLinksAndXmlAndDownloadFiles()
        {
            var page = (DocumentDownload)Open(LogIn(), "Documents");
            Until(() => page.lstviewDownloadTopics != null, "the documents");
            // Group 1, item 0 is the link, and Platform logs opening it as "open " plus the URL
            // into Opened.
            page.lstviewDownloadTopics.NotifyRowTapped(1, 0, null);
            Until(() => Opened.Contains("open https://handbook.welro.example/"), "the link");

            page.lstviewDownloadTopics.NotifyRowTapped(0, 1, null);
            // For a ServiceUrl ending in HRM_APP/Services/, the XML document is opened from the
            // same URL with that tail swapped for View/temp/.
            Until(() => Opened.Contains("open " + EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + "0_Holiday_List_2026.xml"), "the XML document");

            // The personal document asks first; after Yes it is saved as Form16_101.pdf and holds
            // the employee's name.
            page.lstviewDownloadTopics.NotifyRowTapped(2, 0, null);
            AlertShown("alert Download: Do you wish to Download ? [Yes/No]");
            Platform.Answer("Yes");
            Until(() => File.Exists(Downloaded("Form16_101.pdf")), "the download");
            Assert.Contains("Asha Rao", File.ReadAllText(Downloaded("Form16_101.pdf")));
        }

        [Fact]
        public void CalendarShowsTheMonthsAttendanceAndLegends()
        {
            var page = (MyCalenderPage)Open(LogIn(), "My Calendar");
            // Field reads the page's private fields by reflection; the overlay covers the calendar
            // while a month loads.
            var calendar = Field<Calendar>(page, "calendar");
            Until(() => !Field<ContentView>(page, "overlay").IsVisible, "the month's attendance");
            DateTime today = DateTime.Today;
            // The current month has one special date per day from the 1st through today and none
            // after, e.g. days 1 to 14 on the 14th.
            Assert.Equal(Enumerable.Range(1, today.Day), calendar.SpecialDates.Select(d => d.Date.Day));
            Assert.All(calendar.SpecialDates, d => Assert.Equal(today.Month, d.Date.Month));

            var weekOff = Field<object>(page, "weo");
            var legend = Field<TagContentView<Legend>>(weekOff, "swatch").Tag;
            int weekends = Enumerable.Range(1, today.Day).Count(d => new DateTime(today.Year, today.Month, d).DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday);
            // A legend with no days has a null Tag, which counts as 0; e.g. on the 10th of a month
            // that starts on a Monday, days 6 and 7 give 2.
            Assert.Equal(weekends, legend == null ? 0 : legend.DaysCount);

            var present = Field<TagContentView<Legend>>(Field<object>(page, "present"), "caption");
            // Tapping a legend's caption writes its type, count and date into the HtmlLabel with
            // <br /> between them; this is checked only when Present has days.
            present.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(present);
            var label = Field<HtmlLabel>(page, "lblSelected");
            if (present.Tag != null)
                Assert.StartsWith("Type : Present<br />Count : " + present.Tag.DaysCount + "<br />Date : ", label.Text);

            // Day buttons in the stub calendar's grid are found by their text, so "1" is the first
            // day of the shown month.
            var first = (Button)((Grid)calendar.Content).Children.First(v => v is Button b && b.Text == "1");
            first.SendClicked();
            Assert.StartsWith("Date : 01 - " + today.ToString("MM - yyyy"), label.Text);
            // The label shows the clicked date's SelectedEntery as it stands, in "dd - MM - yyyy"
            // order.
            Assert.Equal(calendar.SelectedEntery, label.Text);

            // A past month: every day of it.
            var left = (Button)((Grid)calendar.Content).Children.First(v => v is Button b && b.Text == "<");
            // "<" moves StartDate back a month, and the page then fetches that month, so the wait
            // is for dates in it.
            left.SendClicked();
            DateTime previous = today.AddMonths(-1);
            Until(() => calendar.SpecialDates.Any(d => d.Date.Month == previous.Month), "the previous month");
            Assert.Equal(Enumerable.Range(1, DateTime.DaysInMonth(previous.Year, previous.Month)), calendar.SpecialDates.Select(d => d.Date.Day));
            // For a past month MinDate is its 1st, so the days before are disabled.
            Assert.Equal(new DateTime(previous.Year, previous.Month, 1), calendar.MinDate);

            // A failed fetch shows its alert and then uncovers the calendar.
            EmployeeConfig.ServiceUrl = Unreachable;
            ((Button)((Grid)calendar.Content).Children.First(v => v is Button b && b.Text == ">")).SendClicked();
            AlertShown(Refused);
            Until(() => !Field<ContentView>(page, "overlay").IsVisible, "the calendar uncovered");

            // A password with a '#' reaches the server whole.
            page = (MyCalenderPage)Open(LogIn("vikram", "vik#2026", 1), "My Calendar");
            calendar = Field<Calendar>(page, "calendar");
            Until(() => calendar.SpecialDates.Select(d => d.Date.Day).SequenceEqual(Enumerable.Range(1, today.Day)), "vikram's month");
        }

        [Fact]
        public void NewsTabsShowTheInstalledPageOrTheNotFoundPage()
        {
            var news = (NewsAnnouncements)Open(LogIn(), "News & Events");
            Assert.Equal(new[] { "News", "Events", "HR Corner", "Management Corner" }, news.Children.Select(c => c.Title));
            // The Events tab loads testXML.html from the bundle with Mode=Events.
            Assert.Equal("file://" + Storage + "/HRM/Install/testXML.html?PURL=" + EmployeeConfig.ServiceUrl + "&Mode=Events&CompanyID=1&EmployeeID=101",
                ((UrlWebViewSource)((Events)news.Children[1]).eventswebview.Source).Url);

            File.Delete(Path.Combine(Storage, "HRM/Install/testXML.html"));
            // With testXML.html gone, a freshly built Management Corner tab falls back to the
            // packaged FileNotFound.html.
            var corner = (ManagementCorner)new NewsAnnouncements().Children[3];
            Assert.Equal("file:///android_asset/FileNotFound.html", ((UrlWebViewSource)corner.MgmtCornerswebview.Source).Url);

            Directory.Delete(Path.Combine(Storage, "HRM/Install"), true);
            // With the whole Install folder gone, a ManagementCorner built on its own shows the
            // same fallback page.
            corner = new ManagementCorner();
            Assert.Equal("file:///android_asset/FileNotFound.html", ((UrlWebViewSource)corner.MgmtCornerswebview.Source).Url);
        }

        [Fact]
        public void ReimbursementAttachmentIsDownloaded()
        {
            var page = (ReimAttachmentDownloadPage)Open(LogIn(), "Reimbursement");
            // "301" is passed as the reimbursement page's script would pass it, which leads to the
            // download question.
            page.wvHybridWebview.InvokeAction("301");
            AlertShown("alert Download: Do you wish to Download ? [Yes/No]");
            Platform.Answer("Yes");
            // The attachment is saved under a name that starts with the employee id, 101.
            Until(() => File.Exists(Downloaded("101_Travel_Receipt.pdf")), "the attachment");
        }

        [Fact]
        public void EmptyListsSayThereIsNothing()
        {
            // On database 1, vikram has no pay slips and no documents, so both pages show only
            // their empty-state text.
            RootPage root = LogIn("vikram", "vik#2026", 1);
            var slips = (ContentPage)Open(root, "Pay Slips");
            ShowsOnly(slips, "You have no Pay Slips");
            var documents = (ContentPage)Open(root, "Documents");
            ShowsOnly(documents, "You have no Documents");
        }
    }
}
