/*
 * A Xamarin.Forms page that fetches the signed-in employee's documents, shows them as a searchable
 * grouped list, and opens or downloads a document when it is tapped. The constructor shows a
 * spinning progress ring, awaits DocumentDownloadService for a JSON array of groups, and turns
 * each group and its nested document list into GroupedDocument and Document objects. The two
 * search handlers filter the same grouped collection into the ListView. The tap handler chooses
 * one of three paths from the Document's flags: open a link, fetch and open an XML file, or
 * confirm and hand the file to the platform's IDownloadManager.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Linq;
using PCLStorage;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace WelroBex
{
    /// <summary>
    /// Each instance rebuilds its whole content when the request completes, so the page's Content
    /// moves from the spinner grid to either a "no documents" label or a search bar above the list.
    /// </summary>
    public class DocumentDownload : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every DocumentDownload instance, and each successful load
        /// overwrites it with the latest parsed response.
        /// </summary>
        public  static JArray DownloadListArray;
        /// <summary>
        /// The progress ring whose Parent is checked by OnTimer to decide whether the spinner is
        /// still on screen.
        /// </summary>
        public CircularProgressControl cp;
        /// <summary>
        /// Holds the full, unfiltered groups; both search handlers read it and never change it, so
        /// clearing the search restores every group.
        /// </summary>
        private ObservableCollection<GroupedDocument> grouped { get; set; }
        public ListView lstviewDownloadTopics    { get;  set; }
        public SearchBar Search { get; set; }

        /// <summary>
        /// Timer callback that advances the spinner; returning false from a Device.StartTimer
        /// callback stops the timer.
        /// </summary>
        private bool OnTimer()
        {
            // Each tick adds 0.01, so at one tick every 0.02 seconds a full sweep from 0 to 1
            // takes about 100 ticks, or roughly 2 seconds.
            double p = cp.Progress + 0.01;
            // Once the value goes past 1 it wraps to 0. The ring starts at Progress 2, so the very
            // first tick gives 2.01 and resets it to 0.
            if (p>1)
            {
                p = 0;
            }

            cp.Progress = p;

            // The spinner turns until the list or the empty label replaces it.
            return Content == cp.Parent;
        }

        public DocumentDownload()
        {
            // The page is built on the main thread once the list has arrived, without blocking it.
            Device.BeginInvokeOnMainThread(async () =>
            {
            try
            {

                Title = "Documents";
                // The first tick cannot run before cp is assigned on the next line, because this
                // block holds the main thread until its first await.
                Device.StartTimer(TimeSpan.FromSeconds(.02), OnTimer);
                cp  = new CircularProgressControl { HorizontalOptions = LayoutOptions.Center,VerticalOptions=LayoutOptions.Center,WidthRequest=60,HeightRequest=60,Progress = 2};
                var spinnerGrid = new Grid();
                spinnerGrid.Children.Add(cp);
                this.Content = spinnerGrid;
                // The spinner set above shows while the request is awaited, and any DisplayAlert
                // raised inside the service runs on the main thread.
                var res = await DocumentDownloadService();
                // The service returns "" when offline, on a non-success status or after an
                // exception, each time after its own alert, so those cases also end on the "You
                // have no Documents" label; "[]" is the server's empty list.
                if (res== "[]" || res == "") {
                    var noDataLabel = new Label { Text = "You have no Documents", TextColor = Color.Black, HorizontalOptions = LayoutOptions.StartAndExpand };
                    var noDataLayout = new StackLayout();
                    noDataLayout.Children.Add(noDataLabel);
                    this.Content = noDataLayout;
                } else { 

                // Expects an array of group objects, each with DocGroupName and a DocList value
                // that is itself JSON text.
                DownloadListArray = JArray.Parse(res);
                    grouped = new ObservableCollection<GroupedDocument>();
                    JArray DocListArray;
                    for (int i = 0;i<DownloadListArray.Count;i++) {

                        // GroupedDocument acts as the group and as the collection of its
                        // documents, which is what lets the ListView group by it and the search
                        // use Any over its items.
                        var newDocList = new GroupedDocument()
                        {
                            DocGroupName = DownloadListArray[i]["DocGroupName"].ToString().Trim('"'),
                            DocList = DownloadListArray[i]["DocList"].ToString().Trim('"')
                        };
                        // DocList is parsed a second time because it arrives as a string of JSON
                        // rather than a nested array.
                        DocListArray = JArray.Parse(DownloadListArray[i]["DocList"].ToString().Trim('"'));

                        for (int j = 0; j < DocListArray.Count; j++)
                        {
                            // A missing key makes its indexer return null and ToString throw, and
                            // a flag that is not "True" or "False" makes Convert.ToBoolean throw;
                            // either aborts the whole list and leads to the alert below. Only
                            // Description may be missing, and it becomes "".
                            newDocList.Add(new Document()
                            {
                                DocItemID = DocListArray[j]["DocItemID"].ToString().Trim('"'),
                                DocItemName = DocListArray[j]["DocItemName"].ToString().Trim('"'),
                                LinkURL = DocListArray[j]["LinkURL"].ToString().Trim('"'),
                                IsLink = Convert.ToBoolean(DocListArray[j]["IsLink"].ToString().Trim('"')),
                                ActualFileName = DocListArray[j]["ActualFileName"].ToString().Trim('"'),
                                IconSource = DocListArray[j]["IconSource"].ToString().Trim('"'),
                                IsPersonal = Convert.ToBoolean(DocListArray[j]["IsPersonal"].ToString().Trim('"')),
                                Description = DocListArray[j].Value<string>("Description") ?? ""
                            });
                        }

                        grouped.Add(newDocList);
                    }

                    // The list is built only after all groups are parsed, so a failure part-way
                    // never shows a partial list.
                    lstviewDownloadTopics = new ListView();
                    lstviewDownloadTopics.ItemTapped += LstviewDownloadTopics_ItemTapped;
                    lstviewDownloadTopics.ItemsSource = grouped;
                    lstviewDownloadTopics.HasUnevenRows = true;
                    lstviewDownloadTopics.IsGroupingEnabled = true;

                    lstviewDownloadTopics.SeparatorVisibility = SeparatorVisibility.Default;
                    lstviewDownloadTopics.GroupDisplayBinding = new Binding("DocGroupName");
                    // HeaderCell shows the group name from DocGroupName, and ContentCell shows
                    // each document's IconSource and DocItemName.
                    lstviewDownloadTopics.GroupHeaderTemplate = new DataTemplate(typeof(HeaderCell));
                    lstviewDownloadTopics.ItemTemplate = new DataTemplate(typeof(ContentCell));
                    // The search bar exists only on this path, so both search handlers can rely on
                    // lstviewDownloadTopics having been created.
                    Search = new Xamarin.Forms.SearchBar { Placeholder = "Search..." };
                    Search.IsVisible = true;
                    Search.HeightRequest= 40;
                    Search.SearchButtonPressed += Search_SearchButtonPressed;
                    Search.TextChanged += Search_TextChanged;
                    var asl = new StackLayout();
                    asl.Children.Add(Search);
                    asl.Children.Add(lstviewDownloadTopics);
                    this.Content = asl;
                }
            }
            catch (Exception ex)
            {
                // The alert shows over whatever Content was last assigned, which may be just the
                // spinner.
                DisplayAlert("Error ", ex.Message, "Ok");
            }
            });
        }

        /// <summary>
        /// Filters when the search key is pressed. It matches on document name, description or
        /// group name, ignoring case through ToLower.
        /// </summary>
        private void Search_SearchButtonPressed(object sender, EventArgs e)
        {
            this.lstviewDownloadTopics.BeginRefresh();
            if (string.IsNullOrWhiteSpace(Search.Text))
            {
                // Clearing ItemsSource before assigning it again makes the ListView rebind instead
                // of keeping its old rows.
                this.lstviewDownloadTopics.ItemsSource = null;
                this.lstviewDownloadTopics.ItemsSource = this.grouped;
            }
            else
            {
                this.lstviewDownloadTopics.ItemsSource = null;
                // A group is kept whole if any of its documents matches, so searching a group's
                // name, e.g. "pay" against "Payslips", shows every document in it. A group with no
                // documents never passes Any, even when its name matches.
                this.lstviewDownloadTopics.ItemsSource = this.grouped.Where(o => o.Any(p => {
                    // This handler also reads Description, which the constructor fills with the
                    // server's text or "". The text-changed handler below does not read it.
                    return (p.DocItemName.ToLower().Contains(this.Search.Text.ToLower()) || p.Description.ToLower().Contains(this.Search.Text.ToLower()) || o.DocGroupName.ToLower().Contains(this.Search.Text.ToLower()));
                }));
            }



            this.lstviewDownloadTopics.EndRefresh();

        }

        /// <summary>
        /// Builds the request from EmployeeConfig, awaits it, and returns the raw body text. Every
        /// failure path shows an alert and returns "", which the constructor treats as an empty
        /// list.
        /// </summary>
        public async Task<string> DocumentDownloadService()
        {
            Title = "Documents";
            string resultData = "";
            try
            {
                // %22 is a URL-encoded double quote, so with CompId 7, EmpID 42 and DB HR the
                // server receives {"CompanyID":"7","EmployeeID":"42","DBName":"HR"}. The values
                // are inserted as they stand, with no escaping.
                string _service_param = "{%22CompanyID%22:%22" + EmployeeConfig.CompId + "%22,%22EmployeeID%22:%22" + EmployeeConfig.EmpID + "%22,%22DBName%22:%22" + EmployeeConfig.DB + "%22}";

                string Url_ = EmployeeConfig.ServiceUrl + "Dashboard.asmx/GetDocumentList?docInfo=" + _service_param;

                // Without a connection no request is sent, and resultData stays "".
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Api Calling...
                    using (var client = new HttpClient())
                    {
                        using (var response = await client.GetAsync(Url_))
                        {
                            using (HttpContent content = response.Content)
                            {
                                // Resposne status successsfull
                                if (response.IsSuccessStatusCode)
                                {
                                    // Get Response Content
                                    resultData = content.ReadAsStringAsync().Result; // response

                                    if (resultData != null && resultData.Length >= 0)
                                    {
                                    }
                                }
                                else
                                {
                                    // A non-success status leaves resultData as "" after the
                                    // alert.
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



                return resultData;
            }
            catch (Exception ex)
            {

                await DisplayAlert("Error", ex.Message, "Ok");
                return "";
            }
        }

        /// <summary>
        /// Runs on every keystroke. Unlike the search-button handler it matches only document and
        /// group names, and it shows the full exception text if anything fails.
        /// </summary>
        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            try {
                this.lstviewDownloadTopics.BeginRefresh();
                if (string.IsNullOrWhiteSpace(e.NewTextValue))
                {
                    this.lstviewDownloadTopics.ItemsSource = null;
                    this.lstviewDownloadTopics.ItemsSource = this.grouped;
                }
                else
                {
                    this.lstviewDownloadTopics.ItemsSource = null;
                    // The document name is tested against e.NewTextValue and the group name
                    // against Search.Text. While typing these hold the same text.
                    this.lstviewDownloadTopics.ItemsSource = this.grouped.Where(o => o.Any(p => (p.DocItemName.ToLower().Contains(e.NewTextValue.ToLower()) || o.DocGroupName.ToLower().Contains(this.Search.Text.ToLower()))));
                }
                this.lstviewDownloadTopics.EndRefresh();
            }
            catch(Exception ex)
            {
                DisplayAlert("Error", ex.ToString(), "Ok");
            }
        }

        /// <summary>
        /// Asks the PaySlip service to delete a server file by name. The reply is read but not
        /// used, and because the method is async void, callers cannot await it or see its outcome.
        /// </summary>
        private async void DeleteTmpFileOnServer(string FileName)
        {
            try
            {
                // The file name is placed inside URL-encoded JSON quotes, giving
                // fileInfo={"FileName":"<name>"} as the server decodes it.
                string UrlDownload = EmployeeConfig.ServiceUrl + "PaySlip.asmx/DeleteServerFiles?fileInfo={%22FileName%22:%22" + FileName + "%22}";
                if(CrossConnectivity.Current.IsConnected) { 
                    // Api Calling...
                    using (var client = new HttpClient())
                {
                    using (var response = await client.GetAsync(UrlDownload))
                    {
                        using (HttpContent content = response.Content)
                        {
                            // Resposne status successsfull
                            if (response.IsSuccessStatusCode)
                            {
                                // Get Response Content
                                var result = await content.ReadAsStringAsync(); // response

                                if (result != null && result.Length >= 0)
                                {

                                }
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
            catch (Java.Lang.Exception ex)
            {

                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }


        /// <summary>
        /// The handler chooses among three paths from the tapped Document. A link opens LinkURL, an
        /// "xml_icon.png" item is fetched and opened with no prompt, and anything else asks the
        /// user first and then opens or downloads the file.
        /// </summary>
        private async void LstviewDownloadTopics_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // Exceptions in this handler that are not Java exceptions, such as a bad cast or a
                // malformed URI, reach the outer catch at the end.
                var DocDetails = (Document)e.Item;
                if (DocDetails == null)
                {
                    return;
                }
                if (DocDetails!=null) {
                    if(DocDetails.IsLink)
                    {
                        
                        // Device.OpenUri gives the address to the platform, which opens it outside
                        // the app.
                        Device.BeginInvokeOnMainThread(() => { Device.OpenUri(new Uri(DocDetails.LinkURL)); });
                    }
                    else if(DocDetails.IconSource=="xml_icon.png")
                    {
                        try
                        {
                            // The request names the file by DocItemID and IsPersonal. IsPersonal
                            // is a bool, so it is concatenated as "True" or "False".
                            string UrlDownload = EmployeeConfig.ServiceUrl + "Dashboard.asmx/DownloadDocument?docInfo={%22IsPersonal%22:%22" +DocDetails.IsPersonal + "%22,%22FileID%22:%22" + DocDetails.DocItemID + "%22,%22DBName%22:%22" + EmployeeConfig.DB + "%22}";
                            if (CrossConnectivity.Current.IsConnected)
                            {
                                // Api Calling...
                                using (var client = new HttpClient())
                                {
                                    using (var response = await client.GetAsync(UrlDownload))
                                    {
                                        using (HttpContent content = response.Content)
                                        {
                                            // Resposne status successsfull
                                            if (response.IsSuccessStatusCode)
                                            {
                                                // Get Response Content
                                                var result = await content.ReadAsStringAsync(); // response

                                                if (result != null && result.Length >= 0)
                                                {
                                                    JObject jsonObj = JObject.Parse(result);
                                                    // The reply must carry Success. A JSON boolean true
                                                    // prints as "True" through ToString, which is what
                                                    // this comparison expects. If Success is missing,
                                                    // GetValue returns null and ToString throws into the
                                                    // outer catch.
                                                    string _IsSuccess = jsonObj.GetValue("Success").ToString();
                                                    if (_IsSuccess == "True")
                                                    {
                                                        string _DownloadPath = jsonObj.GetValue("DownloadPath").ToString();
                                                        // The temporary file's address is the service base
                                                        // with "HRM_APP/Services/" swapped for "View/temp/",
                                                        // followed by DownloadPath. For example, a base
                                                        // ending in HRM_APP/Services/ and a DownloadPath of
                                                        // r1.xml give a path ending in View/temp/r1.xml.
                                                        string _FinalDownloadPath = EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + _DownloadPath;

                                                        // The last three characters, lowercased, stand for
                                                        // the extension: "r1.XML" gives "xml", while
                                                        // "a.docx" gives "ocx".
                                                        var _extension = _FinalDownloadPath.Substring(_FinalDownloadPath.Length - 3, 3).ToLower();

                                                        // On this path a file whose extension is not xml is
                                                        // neither opened nor reported.
                                                        if (_extension == "xml")
                                                        {
                                                            // The file is opened only after waiting one second.
                                                            await System.Threading.Tasks.Task.Delay(1000);

                                                            Device.BeginInvokeOnMainThread(() => { Device.OpenUri(new Uri(_FinalDownloadPath)); });
                                                        }


                                                    }
                                                    else
                                                    {
                                                        // When Success is not "True", the server's Error
                                                        // value is shown as the message.
                                                        await DisplayAlert("Error", jsonObj.GetValue("Error").ToString(), "Ok");
                                                    }
                                                }
                                            }
                                            else
                                            {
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
                        catch (Java.Lang.Exception ex)
                        {

                            await DisplayAlert("Error", ex.Message, "Ok");
                        }
                    }
                    else
                    {

                        // Button order is accept="Yes", cancel="No", so DisplayAlert returns true
                        // only when the user chose "Yes".
                        bool answer = await DisplayAlert("Download", "Do you wish to Download ?", "Yes", "No");
                        if (answer)
                        {
                            try
                            {
                                // The same request as the XML path, sent only once the user has
                                // agreed.
                                string UrlDownload = EmployeeConfig.ServiceUrl + "Dashboard.asmx/DownloadDocument?docInfo={%22IsPersonal%22:%22" +DocDetails.IsPersonal + "%22,%22FileID%22:%22" + DocDetails.DocItemID + "%22,%22DBName%22:%22" + EmployeeConfig.DB + "%22}";
                                if (CrossConnectivity.Current.IsConnected)
                                {
                                    // Api Calling...
                                    using (var client = new HttpClient())
                                    {
                                        using (var response = await client.GetAsync(UrlDownload))
                                        {
                                            using (HttpContent content = response.Content)
                                            {
                                                // Resposne status successsfull
                                                if (response.IsSuccessStatusCode)
                                                {
                                                    // Get Response Content
                                                    var result = await content.ReadAsStringAsync(); // response

                                                    if (result != null && result.Length >= 0)
                                                    {
                                                        JObject jsonObj = JObject.Parse(result);
                                                        string _IsSuccess = jsonObj.GetValue("Success").ToString();
                                                        if (_IsSuccess == "True")
                                                        {
                                                            string _DownloadPath = jsonObj.GetValue("DownloadPath").ToString();
                                                            string _FinalDownloadPath = EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + _DownloadPath;

                                                            var _extension = _FinalDownloadPath.Substring(_FinalDownloadPath.Length - 3, 3).ToLower();

                                                            if (_extension == "xml")
                                                            {
                                                                await System.Threading.Tasks.Task.Delay(1000);

                                                                // XML files are opened by address, as in the branch
                                                                // above, after the same one-second wait.
                                                                Device.BeginInvokeOnMainThread(() => { Device.OpenUri(new Uri(_FinalDownloadPath)); });

                                                            }
                                                            else
                                                            {
                                                                // Any other extension is handed to the platform's
                                                                // IDownloadManager, which gets the temporary address
                                                                // and the document's ActualFileName to save under.
                                                                Device.BeginInvokeOnMainThread(() =>
                                                                {
                                                                    DependencyService.Get<IDownloadManager>().Download(_FinalDownloadPath, DocDetails.ActualFileName);
                                                                 });
                                                            }




                                                        }
                                                        else
                                                        {
                                                            await DisplayAlert("Error", jsonObj.GetValue("Error").ToString(), "Ok");
                                                        }
                                                    }
                                                }
                                                else
                                                {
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
                            catch (Java.Lang.Exception ex)
                            {

                                await DisplayAlert("Error", ex.Message, "Ok");
                            }

                     
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// The row for one Document: a 25-high icon bound to IconSource next to a black label bound
        /// to DocItemName.
        /// </summary>
        public class ContentCell : ViewCell
        {
            public ContentCell()
            {
                Image image = new Image { VerticalOptions = LayoutOptions.Center, HeightRequest = 25, Aspect = Aspect.AspectFit };
                image.SetBinding(Image.SourceProperty, "IconSource");
                var lbl = new Label { HorizontalOptions = LayoutOptions.Fill };
                lbl.SetBinding(Label.TextProperty, "DocItemName");
                lbl.SetValue(Label.TextColorProperty, Color.Black);
                var asl = new Grid();
                asl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // The star widths 40 and 200 split the row in a 40:240 ratio, so the icon column
                // gets one sixth of the width.
                asl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                asl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Star) });

                // Children.Add(view, column, row) already places each view, so the Grid.Set calls
                // below set the same cells again.
                asl.Children.Add(image, 0, 0);
                asl.Children.Add(lbl, 1, 0);
                Grid.SetColumn(image, 0);
                Grid.SetRow(image, 0);
                Grid.SetColumn(lbl, 1);
                Grid.SetRow(image, 0);
                var lt = new StackLayout { Padding = 7 };
                lt.Children.Add(asl);
                View = lt;

            }
        }


        /// <summary>
        /// A group header with only a bold white label bound to DocGroupName, indented 30 on the
        /// left over the same blue as HeaderCell.
        /// </summary>
        public class HeaderCell1 : ViewCell
        {
            public HeaderCell1()
            {
                var lbl = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, this),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White, VerticalOptions = LayoutOptions.Center
                };
                lbl.SetBinding(Label.TextProperty, "DocGroupName");

                var lt = new StackLayout {  HorizontalOptions = LayoutOptions.FillAndExpand };
                lt.BackgroundColor = Color.FromRgb(52, 152, 218);
                lt.Padding = new Thickness(30, 5, 5, 5);
                lt.Orientation = StackOrientation.Horizontal;
                lt.Children.Add(lbl);
                View = lt;
            }
        }

        /// <summary>
        /// The group header the list uses: a fixed group icon beside the white DocGroupName label
        /// on a blue band.
        /// </summary>
        public class HeaderCell :ViewCell
        {
            public HeaderCell()
            {
                Image image = new Image { VerticalOptions = LayoutOptions.Center, HeightRequest = 25, Aspect = Aspect.AspectFit };

                image.Source = "document_fill_group.png";
                var lbl = new Label {   HorizontalOptions = LayoutOptions.Fill };
                lbl.SetBinding(Label.TextProperty, "DocGroupName");
                lbl.SetValue(Label.TextColorProperty, Color.White);
                var asl = new Grid();
                asl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // The 30:200 star split gives the icon column about 13 percent of the header's
                // width.
                asl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                asl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Star) });

                asl.Children.Add(image, 0, 0);
                asl.Children.Add(lbl, 1, 0);
                Grid.SetColumn(image, 0);
                Grid.SetRow(image, 0);
                Grid.SetColumn(lbl, 1);
                Grid.SetRow(lbl, 0);
            
                var lt = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                // Color.FromRgb takes 0–255 components here, so this is the same blue band used by
                // HeaderCell1.
                lt.BackgroundColor = Color.FromRgb(52, 152, 218);
                lt.Padding = new Thickness(5, 5, 5, 5);
                lt.Orientation = StackOrientation.Horizontal;
                lt.Children.Add(asl);
                View = lt;
            }
        }
    }
}
