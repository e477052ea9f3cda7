/*
 * Runs the first-run registration page: it turns a typed host address into service URLs, asks the
 * server's startup endpoint which extra fields it needs, and then either opens the login page or
 * reveals those fields for another try. All settings live in the static EmployeeConfig. The
 * constructor reads it to show an already-registered state, and Reset clears it back to empty.
 * Registration can take more than one press: an early reply may only append markers to
 * RegValidation and make company code, key or database fields visible, and the next press requires
 * those fields before calling the server again. The https toggle picks the scheme put in front of
 * the host when AppUrl is built.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroBex
{
    public partial class Startup : ContentPage
    {
        /// <summary>
        /// Set to true on every back press before it is read, so the back handler always consumes
        /// the press and leaves exiting to the dialog.
        /// </summary>
        bool _canClose = false;

        /// <summary>
        /// Holds rows from the server's database list. Column 0 is the title shown in the picker,
        /// and column 1 is the database value sent on the next registration. It is assigned only
        /// when a reply asks for a database list, so otherwise it stays null.
        /// </summary>
        string[,] dblistArr = null;
        /// <summary>
        /// Scheme placed before the host when AppUrl is built. ChkHttps_Toggled keeps it in step
        /// with the switch.
        /// </summary>
        string user_protocoltype = "http://";

        public Startup()
        {
            InitializeComponent();
            try
            {
                #region ------------ register btn Event--------------

                // Handlers are attached before any control is changed below, so setting text or
                // the toggle in this constructor already runs them; for example, filling
                // txtHostUrl hides lblHost.
                btnReg.Clicked += BtnReg_Clicked;
                txtHostUrl.TextChanged += TxtHostUrl_TextChanged;
                txtSoftKey.TextChanged += TxtSoftKey_TextChanged;
                txtCompanyCode.TextChanged += TxtCompanyCode_TextChanged;
                DatabaseList.SelectedIndexChanged += DatabaseList_SelectedIndexChanged;
                btnContinue.Clicked += BtnContinue_Clicked;
                btnReset.Clicked += BtnReset_Clicked;
                chkHttps.Toggled += ChkHttps_Toggled;

                #endregion ------------ register btn Event--------------

                Title = "TalroTra";

                // A saved registration is shown read-only: the host, the https choice and any
                // field the server had asked for, with Continue and Reset in place of Register.
                if (EmployeeConfig.IsRegisterfromSetting)
                {
                    btnReg.IsVisible = false;
                    btnContinue.IsVisible = true;
                    btnReset.IsVisible = true;
                    txtHostUrl.Text = EmployeeConfig.SettingUrl;
                    txtHostUrl.IsEnabled = false;
                    try
                    {
                        chkHttps.IsEnabled = false;
                        // When this changes the switch value, Toggled fires, which is how the
                        // saved https choice reaches user_protocoltype.
                        chkHttps.IsToggled = EmployeeConfig.IsEnable_Https;
                    }
                    catch (Exception) { }
                    if (EmployeeConfig.IsShowCompCode)
                    {
                        txtCompanyCode.IsVisible = true;
                        txtCompanyCode.IsEnabled = false;
                        txtCompanyCode.IsEnabled = false;
                        if (EmployeeConfig.CompCode != null || EmployeeConfig.CompCode != "")
                        {
                            txtCompanyCode.IsVisible = true;
                            txtCompanyCode.Text = EmployeeConfig.CompCode;
                            txtCompanyCode.IsEnabled = false;
                        }

                    }
                    if (EmployeeConfig.IsShowSoftKey)
                    {
                        txtSoftKey.IsVisible = true;
                        txtSoftKey.IsEnabled = false;
                        txtSoftKey.Text = EmployeeConfig.Key;
                        txtSoftKey.IsEnabled = false;
                    }
                    if (EmployeeConfig.IsShowDatabaseList)
                    {
                        DatabaseList.IsVisible = true;
                        // Only the saved title is added, so in this state the picker holds a
                        // single item rather than the server's full list.
                        DatabaseList.Items.Add(EmployeeConfig.DBTitle.ToString());
                    }
                }
                else
                {
                    btnReg.IsVisible = true;
                    btnContinue.IsVisible = false;
                    btnReset.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
                // Any failure while restoring saved state is only logged, so the page can be left
                // partly set up.
                Android.Util.Log.Info("TalroTra", "Startup on Load Error " + ex.Message);
            }
        }

        /// <summary>
        /// Updates both the local scheme and the stored flag, so the choice is kept even before
        /// registration succeeds.
        /// </summary>
        private void ChkHttps_Toggled(object sender, ToggledEventArgs e)
        {
            if (chkHttps.IsToggled)
            {
                user_protocoltype = "https://";
                EmployeeConfig.IsEnable_Https = true;
            }
            else
            {
                user_protocoltype = "http://";
                EmployeeConfig.IsEnable_Https = false;
            }
        }

        private async void BtnReset_Clicked(object sender, EventArgs e)
        {
            try
            {
                // "Yes" is the accept button, so a dialog dismissed without a choice resets nothing.
                bool answer = await DisplayAlert("Reset", "Do you wish to Reset Current Setting ?", "Yes", "No");
                if (answer)
                {
                    // Controls and settings are cleared only after the stored record is deleted;
                    // if Delete returns false, the page and settings stay as they were.
                    bool isCompletedDeletion = await EmployeeConfig.Delete();
                    // execute only when Database table is cleared
                    if (isCompletedDeletion)
                    {
                        Android.Util.Log.Info("TalroTra", "Btn Reset Click");
                        btnReg.IsVisible = true;
                        btnContinue.IsVisible = false;
                        btnReset.IsVisible = false;
                        txtHostUrl.Text = "";
                        txtCompanyCode.IsVisible = false;
                        txtSoftKey.IsVisible = false;
                        DatabaseList.IsVisible = false;
                        txtCompanyCode.Text = "";
                        txtSoftKey.Text = "";
                        // Clearing the IsShow flags here and RegValidation below means the next
                        // Register press checks only the host URL, as on a first run.
                        EmployeeConfig.IsShowCompCode = false;
                        EmployeeConfig.IsShowDatabaseList = false;
                        EmployeeConfig.IsShowSoftKey = false;
                        txtHostUrl.IsEnabled = true;
                        txtCompanyCode.IsEnabled = true;
                        txtSoftKey.IsEnabled = true;
                        DatabaseList.IsEnabled = true;
                        chkHttps.IsEnabled = true;
                        EmployeeConfig.RegValidation = "";
                        EmployeeConfig.ApproveLeaveUrl = "";
                        EmployeeConfig.AppUrl = "";
                        EmployeeConfig.CompCode = "";
                        EmployeeConfig.CompId = 0;
                        EmployeeConfig.CurrentServerDate = "";
                        EmployeeConfig.DashboardUrl = "";
                        EmployeeConfig.DB = "";
                        EmployeeConfig.Email = "";
                        EmployeeConfig.EmployeeName = "";
                        EmployeeConfig.FilePathToUpdate = "";
                        EmployeeConfig.Gender = "";
                        EmployeeConfig.Key = "";
                        EmployeeConfig.LoginUserID = "";
                        EmployeeConfig.MyLeaveUrl = "";
                        EmployeeConfig.PID = 0;
                        EmployeeConfig.ProfImgServerdate = "";
                        EmployeeConfig.Pwd = "";
                        EmployeeConfig.RawUrl = "";
                        EmployeeConfig.EmpID = 0;
                        EmployeeConfig.SettingUrl = "";
                        EmployeeConfig.ServiceUrl = "";
                        EmployeeConfig.ProfImg = null;
                        EmployeeConfig.ProfImgLastModifiedDate = "";
                        EmployeeConfig.IsEnable_COSTCENTERAPPLICABLE = false;
                        EmployeeConfig.IsEnable_Https = false;
                        chkHttps.IsEnabled = true;
                        // Turning the switch off also runs ChkHttps_Toggled when it was on, which
                        // puts user_protocoltype back to http.
                        chkHttps.IsToggled = false;
                        EmployeeConfig.DeleteProfileImage();
                        EmployeeConfig.LoginUserID_Encoded = "";
                        EmployeeConfig.Pwd_Encoded = "";
                        // Empties the picker of saved or server-supplied titles; dblistArr is
                        // rebuilt only if a later reply sends a new list.
                        DatabaseList.Items.Clear();
                    }
                }
            }
            catch (Exception es)
            {
                // Errors from deleting or clearing are shown to the user rather than logged.
                await DisplayAlert("Error", es.Message, "Ok");
            }

        }

        /// <summary>
        /// Opens login with the settings already stored, without contacting the server.
        /// </summary>
        private async void BtnContinue_Clicked(object sender, EventArgs e)
        {
            Login LoginPage = new Login();
            await Navigation.PushModalAsync(LoginPage);
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is chosen, including after the items are cleared, so
        /// this guard keeps the item lookup in range.
        /// </summary>
        private void DatabaseList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DatabaseList.SelectedIndex < 0)
                return;
            EmployeeConfig.DBTitle = DatabaseList.Items[DatabaseList.SelectedIndex];
            lblPicker1.IsVisible = false;
        }

        /// <summary>
        /// Typing in a field hides the validation message that BtnReg_Clicked showed for it.
        /// </summary>
        private void TxtCompanyCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblCompanyCode.IsVisible = false;
        }

        private void TxtSoftKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblKey.IsVisible = false;
        }

        private void TxtHostUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblHost.IsVisible = false;
        }

        /// <summary>
        /// Validates the visible fields, builds AppUrl, FolderName and ServiceUrl from the host
        /// text, calls the startup service with a loading popup up, and acts on the reply. Each
        /// failure is shown or logged, and the method never throws to its caller.
        /// </summary>
        private async void BtnReg_Clicked(object sender, EventArgs e)
        {
            try
            {
                #region Validation


                // A null, empty or whitespace-only host stops registration with a red message.
                if (txtHostUrl.Text == null || txtHostUrl.Text.Trim().Length == 0 || txtHostUrl.Text == string.Empty)
                {
                    lblHost.Text = "Please Enter Host URL";
                    lblHost.TextColor = Color.Red;
                    lblHost.IsVisible = true;
                    return;
                }
                // RegValidation collects markers such as "|CompCode|" appended from an earlier
                // server reply, so a field becomes required only after the server has asked for
                // it. The checks run in order and stop at the first one that fails.
                if (EmployeeConfig.RegValidation != null)
                {
                    if (EmployeeConfig.RegValidation.Contains("CompCode"))
                    {
                        if (txtCompanyCode.Text == null || txtCompanyCode.Text.Trim().Length == 0 || txtCompanyCode.Text == string.Empty)
                        {
                            lblCompanyCode.Text = "Please Enter Company Code";
                            lblCompanyCode.TextColor = Color.Red;
                            lblCompanyCode.IsVisible = true;
                            return;
                        }
                    }
                }


                if (EmployeeConfig.RegValidation != null)
                {
                    if (EmployeeConfig.RegValidation.Contains("Key"))
                    {
                        if (txtSoftKey.Text == null || txtSoftKey.Text.Trim().Length == 0 || txtSoftKey.Text == string.Empty)
                        {
                            lblKey.Text = "Please Enter Key";
                            lblKey.TextColor = Color.Red;
                            lblKey.IsVisible = true;
                            return;
                        }
                    }
                }

                if (EmployeeConfig.RegValidation != null)
                {
                    if (EmployeeConfig.RegValidation.Contains("DB"))
                    {
                        // -1 means no database has been picked yet.
                        if (DatabaseList.SelectedIndex == -1)
                        {
                            lblPicker1.Text = "Please Select Database";
                            lblPicker1.TextColor = Color.Red;
                            lblPicker1.IsVisible = true;
                            return;
                        }
                    }
                }

                #endregion
                // When offline, no URL is built, no request is made and no setting changes; the
                // user is only told to check the connection.
                if (CrossConnectivity.Current.IsConnected)
                {
                    try
                    {

                        string _Softkey = "";
                        string _DB = "";
                        string _CompCode = "";
                        // Values come only from visible fields, so fields the server has not asked
                        // for are sent as empty strings.
                        if (txtSoftKey.IsVisible)
                        {
                            _Softkey = txtSoftKey.Text;
                        }

                        if (DatabaseList.IsVisible)
                        {
                            // The picker shows titles, and this loop swaps the chosen title for
                            // its database value. Example: rows ("Main","DB1") and ("Test","DB2")
                            // with "Main" chosen send DB1. If no row matches, the title itself is
                            // sent.
                            _DB = DatabaseList.Items[DatabaseList.SelectedIndex];
                            for (int r = 0; r < dblistArr.GetLength(0); r++)
                            {
                                if (dblistArr[r, 0] == _DB)
                                    _DB = dblistArr[r, 1];
                            }
                        }

                        if (txtCompanyCode.IsVisible)
                        {
                            _CompCode = txtCompanyCode.Text;
                        }

                        EmployeeConfig.FolderName = "EasyPay";

                        string _txtUrlFinal = "";
                        string txtUrl = txtHostUrl.Text;
                        if (txtUrl.IndexOf("/") != -1)
                        {
                            _txtUrlFinal = txtUrl.Substring(txtUrl.IndexOf("/"));//remove host name.
                            EmployeeConfig.AppUrl = user_protocoltype + txtUrl.Substring(0, txtUrl.IndexOf("/"));// Remove folder name and get hostname only
                        }
                        else
                        {
                            EmployeeConfig.AppUrl = user_protocoltype + txtUrl;
                        }
                        // Every slash is removed, so "/hr/" becomes "hr" and "/a/b" becomes "ab".
                        // When nothing is left, the folder falls back to the fixed lower-case
                        // default, replacing the value set above.
                        if (_txtUrlFinal.Replace("/", "") != "")
                            EmployeeConfig.FolderName = _txtUrlFinal.Replace("/", "").Trim();
                        else
                            EmployeeConfig.FolderName = "easypay";
                        // The raw text is stored so the saved-state view can show the host exactly
                        // as typed.
                        EmployeeConfig.SettingUrl = txtHostUrl.Text;

                        // ServiceUrl is the folder's services root and ends in a slash, so each
                        // request path is appended directly after it.
                        EmployeeConfig.ServiceUrl = EmployeeConfig.AppUrl + "/" + EmployeeConfig.FolderName + "/HRM_APP/Services/";
                        // %22 is a percent-encoded double quote, so regData is a JSON object with
                        // SoftKey, DBName and CompanyCode, and the three values are inserted into
                        // it as typed.
                        string Url_ = EmployeeConfig.ServiceUrl + "Login.asmx/StartUp?regData={%22SoftKey%22:%22" + _Softkey + "%22,%22DBName%22:%22" + _DB + "%22,%22CompanyCode%22:%22" + _CompCode + "%22}";

                        // Navigate to Loadingpage
                        LoadingPopupPage loadingPage = new LoadingPopupPage();
                        // Popped after the whole online branch, by the call after the if/else, so
                        // it also closes when the request or parsing throws.
                        await Navigation.PushPopupAsync(loadingPage, true);

                        using (var client = new HttpClient())
                        {
                            using (var response = await client.GetAsync(Url_))
                            {
                                using (var content = response.Content)
                                {
                                    if (response.IsSuccessStatusCode)
                                    {
                                        var result = await content.ReadAsStringAsync();
                                        if (result != null && result.Length > 0)
                                        {
                                            // The reply must be a JSON object with IsSuccess and
                                            // ShowLogin. A missing key makes GetValue return null,
                                            // the ToString call then throws, and the catch below
                                            // shows that as an error.
                                            JObject jsonObj = JObject.Parse(result);
                                            string _IsSuccess = jsonObj.GetValue("IsSuccess").ToString();
                                            string _ShowLogin = jsonObj.GetValue("ShowLogin").ToString();
                                            // A JSON boolean prints as "True" or "False", so this
                                            // matches a reply whose IsSuccess is true.
                                            if (_IsSuccess == "True")
                                            {
                                                // Registration is complete: the server's DB and
                                                // company code are stored, the key is kept from the
                                                // input, and login opens.
                                                if (_ShowLogin == "True")
                                                {
                                                    EmployeeConfig.DB = jsonObj.GetValue("DB").ToString();
                                                    EmployeeConfig.CompCode = jsonObj.GetValue("CompanyCode").ToString();
                                                    EmployeeConfig.Key = _Softkey;

                                                    Login LoginPage = new Login();
                                                    await Navigation.PushModalAsync(LoginPage);
                                                }
                                                else
                                                {
                                                    // Otherwise the server names the fields still
                                                    // needed. Each true flag shows its field, adds its
                                                    // marker to RegValidation so the next press requires
                                                    // it, and sets the IsShow flag read by the
                                                    // saved-state view. Convert.ToBoolean accepts the
                                                    // "True" and "False" text.
                                                    EmployeeConfig._IsCompCode = Convert.ToBoolean(jsonObj.GetValue("ShowTextBoxforCompanyCode").ToString());
                                                    EmployeeConfig._IsSoftKey = Convert.ToBoolean(jsonObj.GetValue("ShowTextBoxforSoftKey").ToString());
                                                    EmployeeConfig._IsDBList = Convert.ToBoolean(jsonObj.GetValue("ShowTextBoxforDBList").ToString());
                                                    if (EmployeeConfig._IsCompCode)
                                                    {
                                                        txtCompanyCode.IsVisible = true;
                                                        EmployeeConfig.RegValidation += "|CompCode|";
                                                        EmployeeConfig.IsShowCompCode = true;
                                                    }
                                                    if (EmployeeConfig._IsSoftKey)
                                                    {
                                                        txtSoftKey.IsVisible = true;
                                                        EmployeeConfig.RegValidation += "|Key|";
                                                        EmployeeConfig.IsShowSoftKey = true;
                                                    }
                                                    if (EmployeeConfig._IsDBList)
                                                    {
                                                        EmployeeConfig.IsShowDatabaseList = true;
                                                        EmployeeConfig.RegValidation += "|DB|";
                                                        string _dbList = jsonObj.GetValue("DataList").ToString();
                                                        this.DatabaseList.IsVisible = true;

                                                        dynamic _db = JsonConvert.DeserializeObject(_dbList);
                                                        // Each list entry needs DBTitle and DB. Row i of the
                                                        // array and the item appended to the picker on the
                                                        // same pass share a title, so a chosen title can be
                                                        // looked up in column 0 later.
                                                        dblistArr = new string[_db.Count, 2];
                                                        int _dBCount = _db.Count;
                                                        for (int i = 0; i < _dBCount; i++)
                                                        {
                                                            dblistArr[i, 0] = _db[i]["DBTitle"].ToString();
                                                            dblistArr[i, 1] = _db[i]["DB"].ToString();
                                                            DatabaseList.Items.Add(dblistArr[i, 0]);
                                                        }

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The server's ResultMsg is shown. AppUrl,
                                                // FolderName, SettingUrl and ServiceUrl were already
                                                // written above and keep their new values.
                                                await this.DisplayAlert("", jsonObj.GetValue("ResultMsg").ToString(), "Ok");

                                            }
                                        }
                                        // The startup indicator is hidden only after a successful
                                        // HTTP status.
                                        LoaderProgressStartup.IsRunning = false;
                                        LoaderProgressStartup.IsVisible = false;
                                    }
                                    else
                                    {
                                        // A non-success status shows only the reason phrase from
                                        // the response.
                                        await this.DisplayAlert("Error", response.ReasonPhrase.ToString(), "Ok");
                                    }
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await this.DisplayAlert("Error", ex.Message, "Ok");
                    }

                }
                else
                {
                    await this.DisplayAlert("", "Please Check your Internet Connection", "Ok");
                }
                try
                {
                    // Popping is attempted on every path, including the offline one where no popup
                    // was pushed, and any exception from it is swallowed.
                    await Navigation.PopPopupAsync(true);

                }
                catch (Exception er)
                {
                }
                Android.Util.Log.Info("TalroTra", "on registration click final");
            }
            catch (Exception ex1)
            {
                // Failures outside the network block, such as in validation, are only logged.
                Android.Util.Log.Info("TalroTra", "Error on Registration click " + ex1.Message);
            }
        }


        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so the page stays open.
        /// The app ends only if the user confirms in ShowExitDialog, which is started here without
        /// being awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _canClose = true;

            if (_canClose)
            {
                ShowExitDialog();
            }

            return _canClose;
        }

        /// <summary>
        /// After confirmation, resets in-memory session and notification flags and then ends the
        /// process.
        /// </summary>
        private async void ShowExitDialog()
        {
            // As with Reset, only "Yes" returns true.
            bool answer = await DisplayAlert("Exit", "Do you wan't to exit the App?", "Yes", "No");
            if (answer)
            {
                EmployeeConfig.IsLoggedIn = false;
                EmployeeConfig.IsNotification = false;
                EmployeeConfig.IsApproveLeave = false;
                EmployeeConfig.IsMyLeave = false;
                EmployeeConfig.FromNotification = false;
                EmployeeConfig.IsApproveAttReg = false;
                EmployeeConfig.IsMyAttReg = false;
                EmployeeConfig.IsApproveReim = false;
                EmployeeConfig.IsMyReim = false;
                EmployeeConfig.NotificationType = "";

                // Kills the app's own process by its id, so nothing after this line runs.
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }

        }
    }
}
