/*
 * Shows the employee's pay slip history as a searchable list and lets the user download one slip
 * as a PDF. The constructor gets a JSON array from the PaySlip web service through GetPaySlipData,
 * turns each element into a PayslipEntity and binds the list to a ListView whose rows are drawn by
 * ContentCell; an empty reply shows a no-data label instead. Search_TextChanged filters that same
 * list in memory. Tapping a row asks for confirmation, then loads a local HTML page in a hidden
 * HybridWebView whose registered action hands the page's reply to DownloadPdf, which builds a
 * server file URL and passes it to the platform download service. groupedlist, sl and wvPaySlip
 * carry state between these steps, so the list must be built before search or taps can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using PCLStorage;

namespace WelroBex
{
    /// <summary>
    /// Each method here that calls the network first checks CrossConnectivity and reports problems
    /// through DisplayAlert rather than throwing to its caller.
    /// </summary>
    public class PaySlip : ContentPage
    {
        /// <summary>
        /// Web view for the most recent tap; it is null until the first tap and is removed from sl
        /// and replaced on each later one.
        /// </summary>
        public HybridWebView wvPaySlip;
        public ListView lstviewPayslip { get; set; }
        public SearchBar Search { get; set; }

        /// <summary>
        /// Full, unfiltered list built by the constructor; search filters it without changing it,
        /// and an empty search restores it.
        /// </summary>
        public List<PayslipEntity> groupedlist { get; set; }
        /// <summary>
        /// Static, so it is shared by every PaySlip instance and overwritten by each one that
        /// parses a non-empty reply.
        /// </summary>
        public static JArray PayslipListArray;
        /// <summary>
        /// Layout holding the search bar and list; it is only created when there is data, which is
        /// also the only case where rows can be tapped and a web view added to it.
        /// </summary>
        public StackLayout sl;
        string rootFolder;
        public PaySlip()
		{
            rootFolder = FileSystem.Current.LocalStorage.Path;

            // The page is built on the main thread once the payslip list has arrived, without
            // blocking it, so the alerts that GetPaySlipData awaits can show.
            Device.BeginInvokeOnMainThread(async () =>
            {
            try
            {
                Title = "Pay Slip";
                // GetPaySlipData returns "" when offline, on a non-success status or on an
                // exception, after showing its own alert; that reply then falls into the no-data
                // branch below.
                var result = await GetPaySlipData();
                groupedlist = new List<PayslipEntity>();

                // Both "[]" and "" lead here, so an offline user sees the connectivity alert
                // followed by "You have no Pay Slips".
                if (result == "[]" || result == "")
                {
                    Label TSNoData = new Label { Text = "You have no Pay Slips", TextColor = Color.Black, HorizontalOptions = LayoutOptions.StartAndExpand };
                    StackLayout slNoData = new StackLayout { };
                    slNoData.Children.Add(TSNoData);
                    this.Content = slNoData;
                }
                else
                {
                    // A reply that is not a JSON array throws here and is reported by the catch
                    // below.
                    PayslipListArray = JArray.Parse(result);
                    for (int i = 0; i < PayslipListArray.Count; i++)
                    {
                        // Each field is read with the indexer, so a missing key yields null and
                        // ToString throws, which aborts the whole list; values are stored as text
                        // with any surrounding double quotes trimmed.
                        groupedlist.Add(new PayslipEntity
                        {
                            PaySlipsID = PayslipListArray[i]["PaySlipsID"].ToString().Trim('"'),
                            MonthVal = PayslipListArray[i]["MonthVal"].ToString().Trim('"'),
                            MonthValName = PayslipListArray[i]["MonthValName"].ToString().Trim('"'),
                            PayDays = PayslipListArray[i]["PayDays"].ToString().Trim('"'),
                            Gross = PayslipListArray[i]["Gross"].ToString().Trim('"'),
                            Deduction = PayslipListArray[i]["Deduction"].ToString().Trim('"'),
                            NetPay = PayslipListArray[i]["NetPay"].ToString().Trim('"'),
                            DisplayHeadID = PayslipListArray[i]["DisplayHeadID"].ToString().Trim('"'),
                            SalaryPaymentID = PayslipListArray[i]["SalaryPaymentID"].ToString().Trim('"'),
                        });
                    }

                    // Rows have uneven height because ContentCell draws a four-row grid for each
                    // item.
                    lstviewPayslip = new ListView();
                    lstviewPayslip.ItemTapped += LstviewPayslip_ItemTapped;
                    lstviewPayslip.ItemsSource = groupedlist;
                    lstviewPayslip.HasUnevenRows = true;
                    lstviewPayslip.SeparatorVisibility = SeparatorVisibility.Default;
                    // The template is given as a type, so the list creates ContentCell instances
                    // and binds each to a PayslipEntity.
                    lstviewPayslip.ItemTemplate = new DataTemplate(typeof(ContentCell));
                    Search = new SearchBar { Placeholder = "Search..." };
                    Search.IsVisible = true;
                    Search.HeightRequest = 40;
                    // Filtering runs on every text change, not only when the search is submitted.
                    Search.TextChanged += Search_TextChanged;

                    sl = new StackLayout();
                    sl.Children.Add(Search);
                    sl.Children.Add(lstviewPayslip);
                    // Replacing Content drops the loading state; sl is kept so taps can add the
                    // hidden web view to it later.
                    this.Content = sl;
                }
            }
            catch (Exception ex)
            {
                // Content may stay unset when the parse fails.
                DisplayAlert("Error ", ex.Message, "Ok");
            }
            });
        }

        /// <summary>
        /// Matches are case-insensitive substrings of MonthValName, PayDays, Gross, NetPay or
        /// Deduction. For example, typing "mar" keeps a row whose MonthValName is "March", and
        /// typing "100" keeps rows whose days or amounts contain 100. MonthVal and the ID fields
        /// are not searched.
        /// </summary>
        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // BeginRefresh and EndRefresh bracket the source swap so the list's refresh state
            // covers it.
            lstviewPayslip.BeginRefresh();
            if (string.IsNullOrWhiteSpace(Search.Text))
            {
                // Setting null first makes the list rebind, since assigning the same groupedlist
                // instance again would not count as a change.
                lstviewPayslip.ItemsSource = null;
                lstviewPayslip.ItemsSource = groupedlist;
            }
            else
            {
                lstviewPayslip.ItemsSource = null;
                // The filter is a lazy query over groupedlist, so it is evaluated when the list
                // enumerates it, using the search text at that time.
                lstviewPayslip.ItemsSource = groupedlist.Where(o => o.MonthValName.ToLower().Contains(Search.Text.ToLower()) || o.PayDays.ToLower().Contains(Search.Text.ToLower()) || o.Gross.ToLower().Contains(Search.Text.ToLower()) || o.NetPay.ToLower().Contains(Search.Text.ToLower()) || o.Deduction.ToLower().Contains(Search.Text.ToLower()));
            }
            lstviewPayslip.EndRefresh();
        }



        /// <summary>
        /// Plain data holder for one array element; every field is a string, so days and amounts
        /// are shown exactly as the service sent them and are searched as text.
        /// </summary>
        public class PayslipEntity
        {
            public string PaySlipsID { get; set; }
            public string MonthVal { get; set; }
            public string MonthValName { get; set; }
            public string PayDays { get; set; }
            public string Gross { get; set; }
            public string Deduction { get; set; }
            public string NetPay { get; set; }
            public string DisplayHeadID { get; set; }
            public string SalaryPaymentID { get; set; }
        }

        /// <summary>
        /// Row layout: a blue header with the month name and a PDF icon, then total days, net pay
        /// beside deduction, and gross pay, each a bold orange caption with its value in the next
        /// column.
        /// </summary>
        public class ContentCell : ViewCell
        {
            public ContentCell()
            {

                // Holds no text of its own; it spans the header row as a blue band behind the
                // month name.
                Label lbl = new Label { Text = "  " };
                Label lbl1 = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
                ContentView nameContent = new ContentView
                {
                    Padding = new Thickness(20, 9, 5, 9),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = lbl1
                };

                Image pdfIcon = new Image
                {
                    Source = "pdf_icon_payslip",
                    HeightRequest = 25,
                    VerticalOptions = LayoutOptions.Center,
                };

                // Captions are fixed text; only the labels ending in Value are bound to data.
                Label lblTotalDays = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    FontAttributes = FontAttributes.Bold,

                    TextColor = Color.FromHex("#FF5722"),
                    Text = "Total Days  : "
                };
                ContentView TotalDaysContent = new ContentView
                {
                    Padding = new Thickness(15, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = lblTotalDays
                };

                Label lblTotalDaysValue = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill
                };





                Label lblGrossPay = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    FontAttributes = FontAttributes.Bold,

                    TextColor = Color.FromHex("#FF5722"),
                    Text = "Gross Pay  : "
                };
                ContentView lblGrossPayContent = new ContentView
                {
                    Padding = new Thickness(15, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = lblGrossPay
                };

                Label lblGrossPayValue = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill
                };



                Label lblDeduction = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    FontAttributes = FontAttributes.Bold,

                    TextColor = Color.FromHex("#FF5722"),
                    Text = "Deduction  : "
                };
                ContentView lblDeductionContent = new ContentView
                {
                    Padding = new Thickness(15, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = lblDeduction
                };

                Label lblDeductionValue = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill
                };





                Label lblNetPay = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    FontAttributes = FontAttributes.Bold,

                    TextColor = Color.FromHex("#FF5722"),
                    Text = "Net Pay  : "
                };
                ContentView lblNetPayContent = new ContentView
                {
                    Padding = new Thickness(15, 0, 5, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = lblNetPay
                };

                Label lblNetPayValue = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill
                };

                // Bindings name PayslipEntity properties as strings, so renaming a property there
                // leaves the label empty without any error.
                lbl.SetValue(VisualElement.BackgroundColorProperty, Color.FromHex("#0091EA"));
                lbl1.SetBinding(Label.TextProperty, "MonthValName");
                lbl1.SetValue(Label.TextColorProperty, Color.White);
                lbl1.SetValue(VisualElement.BackgroundColorProperty, Color.FromHex("#0091EA"));
                lblTotalDaysValue.SetBinding(Label.TextProperty, "PayDays");
                lblTotalDaysValue.SetValue(Label.TextColorProperty, Color.Black);
                lblGrossPayValue.SetBinding(Label.TextProperty, "Gross");
                lblGrossPayValue.SetValue(Label.TextColorProperty, Color.Black);
                lblDeductionValue.SetBinding(Label.TextProperty, "Deduction");
                lblDeductionValue.SetValue(Label.TextColorProperty, Color.Black);
                lblNetPayValue.SetBinding(Label.TextProperty, "NetPay");
                lblNetPayValue.SetValue(Label.TextColorProperty, Color.Black);


                // The four star rows share the height equally; columns are fixed at 50, 30, 50 and
                // 30 units, so each caption's ContentView, with 15 and 5 units of side padding,
                // leaves 30 units for its text.
                Grid grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },

                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength (50, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength (30, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength (50, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength (30, GridUnitType.Absolute) },
                    },

                    Padding = new Thickness(5, 5, 0, 5),

                };
                grid.BackgroundColor = Color.FromHex("#B3E5FC");
                // Children.Add(view, left, top) already places a view at that column and row; the
                // SetRow, SetColumn and SetColumnSpan calls that follow decide the final cell,
                // e.g. pdfIcon is added at column 0 and then moved to column 3.
                grid.Children.Add(lbl, 0, 0);
                Grid.SetRow(lbl, 0);
                Grid.SetColumn(lbl, 0);
                Grid.SetColumnSpan(lbl, 4);

                // Added after lbl, so it draws on top of the blue band in the same span.
                grid.Children.Add(nameContent, 0, 0);
                Grid.SetRow(nameContent, 0);
                Grid.SetColumn(nameContent, 0);
                Grid.SetColumnSpan(nameContent, 4);

                grid.Children.Add(pdfIcon, 0, 0);
                Grid.SetRow(pdfIcon, 0);
                Grid.SetColumn(pdfIcon, 3);


                grid.Children.Add(TotalDaysContent, 0, 1);
                Grid.SetRow(TotalDaysContent, 1);
                Grid.SetColumn(TotalDaysContent, 0);
                grid.Children.Add(lblTotalDaysValue, 0, 1);
                Grid.SetRow(lblTotalDaysValue, 1);
                Grid.SetColumn(lblTotalDaysValue, 1);


                // Row 2 holds two pairs, net pay in columns 0 and 1 and deduction in columns 2 and
                // 3, while rows 1 and 3 use only columns 0 and 1.
                grid.Children.Add(lblNetPayContent, 0, 2);
                Grid.SetRow(lblNetPayContent, 2);
                Grid.SetColumn(lblNetPayContent, 0);
                grid.Children.Add(lblNetPayValue, 0, 2);
                Grid.SetRow(lblNetPayValue, 2);
                Grid.SetColumn(lblNetPayValue, 1);


                grid.Children.Add(lblDeductionContent, 0, 2);
                Grid.SetRow(lblDeductionContent, 2);
                Grid.SetColumn(lblDeductionContent, 2);
                grid.Children.Add(lblDeductionValue, 0, 2);
                Grid.SetRow(lblDeductionValue, 2);
                Grid.SetColumn(lblDeductionValue, 3);


                grid.Children.Add(lblGrossPayContent, 0, 3);
                Grid.SetRow(lblGrossPayContent, 3);
                Grid.SetColumn(lblGrossPayContent, 0);
                grid.Children.Add(lblGrossPayValue, 0, 3);
                Grid.SetRow(lblGrossPayValue, 3);
                Grid.SetColumn(lblGrossPayValue, 1);




                var cellWrapper = new StackLayout { Padding = new Thickness(5, 5, 5, 5) };

                cellWrapper.Children.Add(grid);

                // The padded wrapper becomes the cell's view, putting a 5-unit gap around each
                // grid.
                View = cellWrapper;



            }

        }

        /// <summary>
        /// Handles a reply whose JSON has IsSuccess and DownloadPath and starts a download named
        /// after DownloadPath itself; the overload below differs only in naming the file from the
        /// user ID and month. It is async void, so failures are caught inside and shown as alerts.
        /// </summary>
        public async void DownloadPdf(string result)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (result != null && result.Length >= 0)
                    {
                        // Removes the mycallback name and all parentheses so a wrapped reply such
                        // as mycallback({...}) parses as a plain JSON object.
                        string result2 = result.Replace("(", "").Replace(")", "").Replace("mycallback", "");

                        JObject jsonObj = JObject.Parse(result2);
                        // GetValue returns null for a missing key, so a reply without IsSuccess
                        // throws here and lands in the catch.
                        string _IsSuccess = jsonObj.GetValue("IsSuccess").ToString();

                        // A JSON true is a boolean token whose string form is "True", which is
                        // what this compares against; a JSON string "true" would not match.
                        if (_IsSuccess == "True")
                        {
                            string downloadpath_ = jsonObj.GetValue("DownloadPath").ToString();
                            // The HRM_APP/Services/ segment of ServiceUrl is swapped for
                            // View/temp/ and DownloadPath appended, so base/HRM_APP/Services/ with
                            // DownloadPath a.pdf gives base/View/temp/a.pdf; a ServiceUrl without
                            // that segment is used unchanged.
                            string finaldownloadpath_ = EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + downloadpath_;
                            // The platform download service is always called on the main thread.
                            Device.BeginInvokeOnMainThread(() => {

                                DependencyService.Get<IDownloadManager>().Download(finaldownloadpath_, downloadpath_);
                            });
                        }
                        else
                        {
                            // On failure the service's message is read from DownloadPath and shown
                            // as is.
                            await DisplayAlert("Error", jsonObj.GetValue("DownloadPath").ToString(), "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Invalid Response", "Ok");

                    }
                }
                else
                {
                    await DisplayAlert("Error", "Please Check your Internet Connection", "Ok");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Same flow as the overload above, called from the web view's registered action with the
        /// tapped row's copy p.
        /// </summary>
        public async void DownloadPdf(string result, PayslipEntity p)
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (result != null && result.Length >= 0)
                    {
                        string result2 = result.Replace("(", "").Replace(")", "").Replace("mycallback", "");

                        JObject jsonObj = JObject.Parse(result2);
                        string _IsSuccess = jsonObj.GetValue("IsSuccess").ToString();

                        if (_IsSuccess == "True")
                        {
                            string downloadpath_ = jsonObj.GetValue("DownloadPath").ToString();
                            // Only MonthValName of p is used; e.g. LoginUserID 42 and MonthValName
                            // "March" give 42_March.pdf, while the server path still comes from
                            // DownloadPath.
                            string filename_ = EmployeeConfig.LoginUserID + "_" + p.MonthValName + ".pdf";
                            string finaldownloadpath_ = EmployeeConfig.ServiceUrl.Replace("HRM_APP/Services/", "View/temp/") + downloadpath_;
                            Device.BeginInvokeOnMainThread(() => {
                                // Saves under filename_ rather than under the server's file name.
                                DependencyService.Get<IDownloadManager>().Download(finaldownloadpath_, filename_);
                            });
                        }
                        else
                        {
                            await DisplayAlert("Error", jsonObj.GetValue("DownloadPath").ToString(), "Ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Invalid Response", "Ok");

                    }
                }
                else
                {
                    await DisplayAlert("Error", "Please Check your Internet Connection", "Ok");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        #region "For Deleting Tmp File"
        /// <summary>
        /// Asks the service to delete a temporary server file by name; the reply body is read but
        /// not used, and a non-success status shows nothing.
        /// </summary>
        private async void DeleteTmpFileOnServer(string FileName)
        {
            try
            {



                // FileName goes into a JSON object in the fileInfo query, with %22 being an
                // encoded double quote.
                string UrlDownload = EmployeeConfig.ServiceUrl + "PaySlip.asmx/DeleteServerFiles?fileInfo={%22FileName%22:%22" + FileName + "%22}";




                if (CrossConnectivity.Current.IsConnected)
                {
                    using (var client = new HttpClient())
                    {
                        using (var response = await client.GetAsync(UrlDownload))
                        {
                            using (HttpContent content = response.Content)
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    // Reading the body completes the request; its content is
                                    // discarded.
                                    await content.ReadAsStringAsync();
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

            catch (Java.Lang.Exception ex) { await DisplayAlert("Error", ex.Message, "Ok"); }



        }

        #endregion

        /// <summary>
        /// Asks for confirmation, then loads the local page in a hidden web view whose registered
        /// action passes the page's reply to DownloadPdf.
        /// </summary>
        private async void LstviewPayslip_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {

                // The cast throws for any other item type, which the outer catch reports.
                var item = (PayslipEntity)e.Item;

                if (item != null)
                {
                    // "Yes" is the accept button, so only it starts the download; a dismissed
                    // dialog does not.
                    var answer = await DisplayAlert("Download", "Do you wish to Download ?", "Yes", "No");
                    if (answer)
                    {
                        try
                        {
                            // Points at a local HTML page under the app's storage folder and
                            // passes ServiceUrl, the month and both payment IDs in the query
                            // string.
                            var payslip_url = "file://" + rootFolder + "/HRM/Install/Payslip.html?PURL=" + EmployeeConfig.ServiceUrl  + "&SMonthVal=" + item.MonthVal + "&SMonthValName=" + item.MonthValName + "&DisplayPaymentID=" + item.DisplayHeadID + "&SalaryPaymentID=" + item.SalaryPaymentID;

                            // A new web view is created per tap, so each callback captures its own
                            // p; the previous tap's view leaves the page.
                            if (wvPaySlip != null)
                                sl.Children.Remove(wvPaySlip);
                            wvPaySlip = new HybridWebView();
                            // A fresh copy holding only the month fields, so the callback uses the
                            // values of this tap.
                            PayslipEntity p = new PayslipEntity();
                            p.MonthVal = item.MonthVal;
                            p.MonthValName = item.MonthValName;
                            wvPaySlip.IsVisible = false;
                            wvPaySlip.Uri = payslip_url;
                            // The action receives the string the page sends back and passes it to
                            // the two-argument DownloadPdf.
                            wvPaySlip.RegisterAction((data) => DownloadPdf(data, p));
                            // The web view is hidden but added to the page so it loads the local
                            // page, which calls back into DownloadPdf.
                            sl.Children.Add(wvPaySlip);
                        }
                        catch (Java.Lang.Exception ex) { await DisplayAlert("Error", ex.Message, "Ok"); }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }



        }

        /// <summary>
        /// Returns the raw reply text of PaySlipHistoryUpdated, or "" when offline, on a
        /// non-success status or on any exception; each of those cases shows an alert first, so the
        /// caller only needs to test for an empty result.
        /// </summary>
        public async Task<string> GetPaySlipData()
        {
            string result2 = "";
            try
            {

                // %22 is an encoded double quote, so payData is a JSON object carrying CompanyID,
                // EmployeeID, DBName and ApkVersion.
                string payslipUrl = EmployeeConfig.ServiceUrl + "PaySlip.asmx/PaySlipHistoryUpdated?payData={%22CompanyID%22:%22" + EmployeeConfig.CompId + "%22,%22EmployeeID%22:%22" + EmployeeConfig.EmpID + "%22,%22DBName%22:%22" + EmployeeConfig.DB + "%22,%22ApkVersion%22:%22" + VersionConfig.ApkVersionCode + "%22}";

                if (CrossConnectivity.Current.IsConnected)
                {
                    using (var client = new System.Net.Http.HttpClient())
                    {
                        using (var response = await client.GetAsync(payslipUrl))
                        {
                            using (HttpContent content = response.Content)
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    // Waits synchronously on the read; the body is returned
                                    // unchanged for the constructor to parse.
                                    result2 = content.ReadAsStringAsync().Result;
                                }
                                else
                                {
                                    // result2 stays "", so the constructor shows the no-data label
                                    // after this alert.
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

                // Reached on every path that does not throw, with result2 still "" unless a
                // successful reply was read.
                return result2;
            }

            catch (Exception ex) { await DisplayAlert("Error", ex.Message, "Ok"); return ""; }



        }

    }

}
