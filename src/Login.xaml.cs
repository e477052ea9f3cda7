/*
 * Drives the sign-in screen of a Xamarin.Forms Android app: it validates the entered credentials,
 * calls the login web service, copies the returned employee data into the static EmployeeConfig,
 * and then opens RootPage. Most state is shared through the static EmployeeConfig and
 * VersionConfig classes, which are loaded here, filled from the service's JSON and saved after a
 * successful login. On success the login path runs in a fixed order: it writes or removes the
 * cached profile image, posts a second sign-in through the embedded web view, may download and
 * unpack a content update, and then navigates. The forgot-password tap, settings tap and back
 * button are separate entry points that reuse the same loader and alert pattern.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using PCLStorage;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.ComponentModel;

namespace WelroBex
{

    public partial class Login : ContentPage
    {
         /// <summary>
         /// Set to true on every back press and returned from OnBackButtonPressed.
         /// </summary>
         bool _canClose;

        /// <summary>
        /// Gates navigation to RootPage at the end of a successful login. BtnLogin_Clicked sets it
        /// to true before the optional update runs, and UpdateFile sets it again once extraction
        /// finishes.
        /// </summary>
        bool UnzipDownloadcomplete = false;
        string rootFolder = FileSystem.Current.LocalStorage.Path;

        /// <summary>
        /// Loads the stored EmployeeConfig first so the prefill below can read the saved login ID
        /// and password, then wires the tap and text handlers to the XAML controls.
        /// </summary>
        public Login()
        {
            EmployeeConfig.Load();
            InitializeComponent();

         


            btnLogin.Clicked += BtnLogin_Clicked;
            LoginId.TextChanged += LoginId_TextChanged;
            Password.TextChanged += Password_TextChanged;

            var tapSettingImg = new TapGestureRecognizer();
            tapSettingImg.Tapped += TapSettingImg_Tapped;
            Setting.GestureRecognizers.Add(tapSettingImg);
            // The settings icon is hidden by default and only shown again by the prefill branch
            // below.
            Setting.IsVisible = false;

            var tapForgotPwd = new TapGestureRecognizer();
            tapForgotPwd.Tapped += TapForgotPwd_Tapped;
            lbForgotPwd.GestureRecognizers.Add(tapForgotPwd);


            // A saved, non-empty login ID counts as a prior registration: both entry fields are
            // filled from the stored values and the settings icon is revealed.
            if (EmployeeConfig.LoginUserID != null && EmployeeConfig.LoginUserID != "")
            {
                LoginId.Text = EmployeeConfig.LoginUserID;
                Password.Text = EmployeeConfig.Pwd;
                Setting.IsVisible = true;
            }
            else {
                Setting.IsVisible = false;
            }
            
        }
        /// <summary>
        /// Fetches a company image synchronously, because .Result waits on each task. It shows that
        /// image in CompanyLogo, or the bundled logo_HRM.png when the returned array is empty.
        /// </summary>
        void DownloadCompanyLogo()
        {
            try
            {
                string Url_ = EmployeeConfig.ServiceUrl + "Login.asmx/ForgotPassword?companycode=" + EmployeeConfig.CompCode + "&loginuserid=" + EmployeeConfig.LoginUserID + "&dbname=" + EmployeeConfig.DB;

                if (CrossConnectivity.Current.IsConnected)
                {
                    using (HttpClient client = new HttpClient())
                    {
                        using (HttpResponseMessage response = client.GetAsync(Url_).Result)

                        {

                            using (HttpContent content = response.Content)

                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    string result = content.ReadAsStringAsync().Result;

                                    if (result != null && result.Length >= 0)
                                    {

                                        JObject jsonObj = JObject.Parse(result);
                                        string _IsSuccess = jsonObj.GetValue("IsSuccess").ToString();

                                        if (_IsSuccess == "True")
                                        {
                                            // CompImg holds a JSON string; Json.NET reads a string
                                            // into byte[] as base64, so "AQID" would become the
                                            // bytes 1, 2, 3.
                                            EmployeeConfig.CompanyLogo = JsonConvert.DeserializeObject<byte[]>(jsonObj.GetValue("CompImg").ToString());

                                            Stream stream = null;
                                            if (EmployeeConfig.CompanyLogo.Length == 0)
                                            {
                                                CompanyLogo.Source = "logo_HRM.png";
                                            }
                                            else
                                            {
                                                stream = new MemoryStream(EmployeeConfig.CompanyLogo);
                                                // The factory lambda hands back the same
                                                // MemoryStream object every time the image source
                                                // asks for it.
                                                CompanyLogo.Source = ImageSource.FromStream(() =>
                                                {
                                                    return stream;
                                                });
                                            }
                                        }
                                        else
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    DisplayAlert("Error", "Invalid Response", "Ok");
                                }
                            }
                        }
                    }
                    // Hides the inline activity indicator, but only on the connected path; the
                    // offline branch just shows an alert.
                    LoaderProgressLogin.IsRunning = false;
                    LoaderProgressLogin.IsVisible = false;
                }
                else
                {
                    DisplayAlert("Error", "Please Check your Internet Connection", "Ok");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "Ok");
            }
            finally
            {

            }
        }

        /// <summary>
        /// Asks for confirmation, then sends the current contents of the login ID field, not the
        /// saved ID, to the ForgotPassword service. The server's Msg is shown as the result.
        /// </summary>
        async void TapForgotPwd_Tapped(object sender, EventArgs e)
        {

            bool result = await DisplayAlert("", "Did you forget your password ?", "Yes", "No");
            // The link turns blue as soon as the dialog closes; it goes back to black only when
            // the user answers No.
            lbForgotPwd.TextColor = Color.Blue;
            if (result)
            {

                try
                {
                    var loadingPage = new LoadingPopupPage();
                    // The loading popup is pushed inside the try, so the finally block pops it on
                    // every path that follows, including exceptions.
                    await Navigation.PushPopupAsync(loadingPage);

                    string Url_ = EmployeeConfig.ServiceUrl + "Login.asmx/ForgotPassword?companycode=" + EmployeeConfig.CompCode + "&loginuserid=" + LoginId.Text + "&dbname=" + EmployeeConfig.DB;


                    if (CrossConnectivity.Current.IsConnected)
                    {
                        using (HttpClient client = new HttpClient())
                        {
                            using (HttpResponseMessage response = await client.GetAsync(Url_))

                            {

                                using (HttpContent content = response.Content)

                                {
                                    if (response.IsSuccessStatusCode)
                                    {
                                        string result1 = await content.ReadAsStringAsync();

                                        if (result1 != null && result1.Length >= 0)
                                        {

                                            JObject jsonObj = JObject.Parse(result1);
                                            string _IsSuccess = jsonObj.GetValue("IsSuccess").ToString();

                                            if (_IsSuccess == "True")
                                            {

                                                // Both outcomes show the server's Msg text; only the
                                                // alert title differs between success and failure.
                                                await DisplayAlert("", jsonObj.GetValue("Msg").ToString(), "Ok");

                                            }
                                            else
                                            {
                                                await DisplayAlert("Error", jsonObj.GetValue("Msg").ToString(), "Ok");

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
                        LoaderProgressLogin.IsRunning = false;
                        LoaderProgressLogin.IsVisible = false;
                    }
                    else
                    {
                        // With no connection, no request is made; the alert is shown and the
                        // indicator is hidden.
                        await DisplayAlert("Error", "Please Check your Internet Connection", "Ok");
                        LoaderProgressLogin.IsRunning = false;
                        LoaderProgressLogin.IsVisible = false;
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Ok");
                    LoaderProgressLogin.IsRunning = false;
                    LoaderProgressLogin.IsVisible = false;
                }
                finally
                {
                    await Navigation.PopPopupAsync();
                }
            }
            else
            {
                lbForgotPwd.TextColor = Color.Black;
            }
         



        }

        private void MyWebviewLogin_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Every back press deletes the temporary file on the server through EmployeeConfig and
        /// opens the exit confirmation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            _canClose = true;

            if (_canClose == true)
            {

                EmployeeConfig.DeleteTmpFileOnServer();
                ShowExitDialog();

            }
            // Returning true tells Xamarin.Forms the press was handled, so the login page is not
            // popped; the exit dialog decides whether the app ends.
            return _canClose;

           
        }
        /// <summary>
        /// On Yes, clears the login and notification-routing flags in EmployeeConfig, then ends the
        /// Android process. On No, nothing changes and the login page stays.
        /// </summary>
        async void ShowExitDialog()
        {
            var answer = await DisplayAlert("Exit", "Do you wan't to exit the App?", "Yes", "No");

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



                // Kills the app's own process through the Android API, so this code path only
                // works on the Android build.
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }

		}

        /// <summary>
        /// Swaps the icon image, sets IsRegisterfromSetting to true, and shows Startup as a modal
        /// page over the login screen.
        /// </summary>
        async void TapSettingImg_Tapped(object sender, EventArgs e)
        {
            Setting.Source = "ic_settings_white_24dp.png";
            EmployeeConfig.IsRegisterfromSetting = true;
            Startup RegPage = new Startup();

            await Navigation.PushModalAsync(RegPage);

        }


        /// <summary>
        /// Hides the password validation message as soon as the user edits the field.
        /// </summary>
        void Password_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblPassword.IsVisible = false;
        }

        /// <summary>
        /// Hides the login ID validation message as soon as the user edits the field.
        /// </summary>
        void LoginId_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblLoginId.IsVisible = false;
        }

        /// <summary>
        /// Syncs the local profile image with EmployeeConfig.ProfImg. A non-empty array is written
        /// to HRM/Install/Images/profimg.png and IsDummyImg is cleared; an empty array deletes that
        /// file and IsDummyImg is set. Every exception, including a null ProfImg, is only logged,
        /// so the login that awaits this method carries on.
        /// </summary>
        public async Task CreateProfImgFile()
        {
            try
            {

                if (EmployeeConfig.ProfImg.Length != 0)
                {
					Android.Util.Log.Info("TalroTra", "Creating actaul image");
                    IFolder rootFolder = FileSystem.Current.LocalStorage;


                    // CreateFolderAsync opens or creates HRM/Install, but GetFolderAsync needs an
                    // existing Images folder. If that folder is absent, the call throws and the
                    // catch below logs the error.
                    IFolder folder = await rootFolder.CreateFolderAsync("HRM/Install/", CreationCollisionOption.OpenIfExists);
                    IFolder ImgFolder = await folder.GetFolderAsync("Images");
                    IFile file = await ImgFolder.CreateFileAsync("profimg.png", CreationCollisionOption.ReplaceExisting);
                    using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                    {

                        if (EmployeeConfig.ProfImg.Length != 0)
                        {

                            await stream.WriteAsync(EmployeeConfig.ProfImg, 0, EmployeeConfig.ProfImg.Length);
                            // Stores the server's current date as the image's last-modified date;
                            // BtnLogin_Clicked sends this value as imgdate on the next login.
                            EmployeeConfig.ProfImgLastModifiedDate = EmployeeConfig.CurrentServerDate;
                        }
                    }
                    EmployeeConfig.IsDummyImg = false;
					Android.Util.Log.Info("TalroTra", " actaul image created");
                }
				// This is a second, separate check rather than an else. Writing does not change
				// ProfImg, so only one of the two branches runs.
				if (EmployeeConfig.ProfImg.Length == 0)
				{

					Android.Util.Log.Info("TalroTra", "Actual image deleting started");
					IFolder rootFolder = FileSystem.Current.LocalStorage;
					IFolder folder = await rootFolder.CreateFolderAsync("HRM/Install/Images", CreationCollisionOption.OpenIfExists);
					ExistenceCheckResult exc = await folder.CheckExistsAsync("profimg.png");

					if (exc == ExistenceCheckResult.FileExists)
					{
						IFile file = await folder.GetFileAsync("profimg.png");
						
						Android.Util.Log.Info("TalroTra", " actaul image deleting");
                        await file.DeleteAsync();
                        // After deleting the file, the web view cache is cleared through the
                        // platform's IClearWebViewCache dependency service.
                        IClearWebViewCache clearcache = DependencyService.Get<IClearWebViewCache>();
                        clearcache.ClearWebViewCache();


					}
					// Set even when no file existed, so the flag reflects the empty server image
					// rather than the outcome of the delete.
					EmployeeConfig.IsDummyImg = true;
					Android.Util.Log.Info("TalroTra", " actaul image deleting end");
				}


            }
            catch (Exception ex)
            {
                Android.Util.Log.Info("TalroTra", "Creating actual image Creation error " + ex.Message);

            }
        }

        /// <summary>
        /// Runs the whole login. It validates input, pushes the loading popup, reloads config,
        /// checks file and APK versions, calls LoginWithoutSession, stores the returned employee
        /// data, syncs the profile image, posts EmployeeLogin through the web view, applies any
        /// content update, saves, and opens RootPage. The nested catches turn any failure into an
        /// alert, and the finally block always hides the loader.
        /// </summary>
        async void BtnLogin_Clicked(object sender, EventArgs e)
        {

            try
            {
                // A null, empty or whitespace-only value fails. The login ID is checked first, so
                // only one message is shown per tap.
                if (LoginId.Text == null || LoginId.Text.Trim().Length ==0 || LoginId.Text == string.Empty)
                {
                    lblLoginId.Text = "Please Enter Login ID";
                    lblLoginId.TextColor = Color.Red;
                    lblLoginId.IsVisible = true;
                }
                else if (Password.Text == null || Password.Text.Trim().Length ==0 || Password.Text == string.Empty)
                {
                    lblPassword.Text = "Please Enter Password";
                    lblPassword.TextColor = Color.Red;
                    lblPassword.IsVisible = true;
                }
                else
                {
                    try
                    {
                       


                        // For loader....
                        var loadingPage = new LoadingPopupPage();
                        await Navigation.PushPopupAsync(loadingPage);


                        // Version and employee config are reloaded from storage on each attempt,
                        // so the values used below are the persisted ones.
                        VersionConfig.LoadVersionConfig();
                        EmployeeConfig.Load();

                        ISecurity Security = DependencyService.Get<ISecurity>();


                        Android.Util.Log.Info("TalroTra", "raw Url after load  " + EmployeeConfig.RawUrl);
                        Android.Util.Log.Info("TalroTra", "app Url after load  " + EmployeeConfig.AppUrl);
                        Android.Util.Log.Info("TalroTra", "Service Url after load  " + EmployeeConfig.ServiceUrl);

                        // Any existing profile image is removed before the request;
                        // CreateProfImgFile later writes the server's copy or leaves it deleted.
                        EmployeeConfig.DeleteProfileImage();

                        string UpdateVersion_path = "";
                        bool CurrentUpdateVersionIsOld = false;
						string LatestVersionNo_Update = "";

                        IDownloadManager downloadManager = DependencyService.Get<IDownloadManager>();
                        bool CurrentApkVersionIsOld = false;

                        // Asks the platform download manager about the current update file version
                        // and APK version code. A null result leaves every flag false and the
                        // update path empty, which skips both the update prompt and UpdateFile.
                        JObject jFileUpdate = (JObject)downloadManager.CheckLatestFileVersion(VersionConfig.FileVersion_Update, VersionConfig.ApkVersionCode);

                        if (jFileUpdate != null)
                        {
                             UpdateVersion_path = jFileUpdate.GetValue("filepath").ToString();
                             LatestVersionNo_Update = jFileUpdate.GetValue("latestVersionNumber_file").ToString();
                             // Convert.ToBoolean on these strings accepts "True" or "False" in any
                             // letter case; any other text throws to the outer catch and aborts
                             // the login.
                             CurrentUpdateVersionIsOld = Convert.ToBoolean(jFileUpdate.GetValue("IsOldVersion_file").ToString());
                            
                            CurrentApkVersionIsOld = Convert.ToBoolean(jFileUpdate.GetValue("IsOldVersion_apk").ToString());

                        }


                        // Each password character becomes its numeric code, joined with dots:
                        // "ab1" becomes 97.98.49, with the trailing dot trimmed when the string is
                        // built below.
                        var arrPswd = Password.Text.ToCharArray();

                        StringBuilder sb = new StringBuilder();

                        for (int i = 0; i < arrPswd.Length; i++)
                        sb.Append((int)arrPswd[i]).Append(".");

                        // The loginInfo JSON is assembled by string concatenation, with pswd in
                        // the dotted code form and isPassEncrypt fixed to "true".
                        string log_params = "{\"companycode\":\"" + EmployeeConfig.CompCode + "\",\"loginuserid\":\"" + LoginId.Text + "\",\"pswd\":\"" + sb.ToString().TrimEnd('.') + "\",\"dbname\":\"" + EmployeeConfig.DB + "\",\"imgdate\":\"" + EmployeeConfig.ProfImgLastModifiedDate + "\",\"deviceid\":\"" + EmployeeConfig.AndroidUniqueDeviceId + "\",\"apkversion\":\"" + VersionConfig.ApkVersionCode + "\",\"file_version_install\":\"" + VersionConfig.FileVersion_Install + "\",\"file_version_update\":\"" + VersionConfig.FileVersion_Update + "\",\"isPassEncrypt\":\"true\",\"registrationtokenid\":\"" + EmployeeConfig.FCMRegistrationToken + "\"}";

                        string _Url_withoutSession = EmployeeConfig.ServiceUrl + "Login.asmx/LoginWithoutSession?loginInfo=" + log_params;
                        // Logs only the endpoint, not the loginInfo query string.
                        Android.Util.Log.Info("TalroTra", "Login URL " + EmployeeConfig.ServiceUrl + "Login.asmx/LoginWithoutSession");


                        if (CrossConnectivity.Current.IsConnected)
                        {
                            using (HttpClient client = new HttpClient())
                            {
                                using (HttpResponseMessage response = await client.GetAsync(_Url_withoutSession))

                                {

                                    using (HttpContent content = response.Content)

                                    {
                                        if (response.IsSuccessStatusCode)
                                        {
                                            Android.Util.Log.Info("TalroTra", "IsSuccessStatusCode True");

                                            string result = await content.ReadAsStringAsync();
                                            JObject jsonObj = null;
                                            
                                            Android.Util.Log.Info("TalroTra", "Login URL  Service Result " + result);


                                            if (result != null && result.Length >= 0)
                                            {

                                                jsonObj = JObject.Parse(result);
                                                string _IsSuccess = jsonObj.GetValue("IsSuccess").ToString();

                                                // The APK update prompt appears before IsSuccess is
                                                // checked, whatever the login result. Answering Yes
                                                // opens the store page, but the login code below
                                                // still runs.
                                                if (CurrentApkVersionIsOld == true)
                                                {
                                                    var answer = await DisplayAlert("New Update Available", "Do you want to Update ? ", "Yes", "No");
                                                    Android.Util.Log.Info("TalroTra", "Displayed prompt to update ");
                                                    if (answer)
                                                    {
                                                        Android.Util.Log.Info("TalroTra", "selected yes to update ");
                                                        string urlStore = "http://play.google.com/store/apps/details?id=com.dordador.talrotra";
                                                        Device.OpenUri(new Uri(urlStore));

                                                    }

                                                }
                                                if (_IsSuccess == "True")
                                                {

                                                    Android.Util.Log.Info("TalroTra", "IsSuccess True");

                                                    // The typed credentials are stored only after the
                                                    // server reports success; EmployeeConfig.Save below
                                                    // persists them.
                                                    EmployeeConfig.LoginUserID = LoginId.Text;
                                                    EmployeeConfig.Pwd = Password.Text;

                                                    // These values are required. A missing key makes
                                                    // GetValue return null and ToString throw, and a
                                                    // non-numeric ID makes ToInt32 throw; either way the
                                                    // outer catch shows the error and navigation never
                                                    // happens.
                                                    EmployeeConfig.CompId = Convert.ToInt32(jsonObj.GetValue("CompanyID").ToString());
                                                    EmployeeConfig.EmpID = Convert.ToInt32(jsonObj.GetValue("EmployeeID").ToString());
                                                    EmployeeConfig.PID = Convert.ToInt32(jsonObj.GetValue("UserID").ToString());
                                                    EmployeeConfig.EmployeeName = jsonObj.GetValue("EmployeeName").ToString();
                                                    EmployeeConfig.Email = jsonObj.GetValue("Email").ToString();
                                                    EmployeeConfig.Gender = jsonObj.GetValue("Gender").ToString();
                                                    EmployeeConfig.ProfImgServerdate = jsonObj.GetValue("ImgDate").ToString();
                                                    EmployeeConfig.CurrentServerDate = jsonObj.GetValue("ServerDate").ToString();

                                                    // The optional settings sit in their own try. A
                                                    // missing key skips the assignments after it in this
                                                    // block, which keep their earlier values, while the
                                                    // login continues.
                                                    try
                                                    {
                                                        EmployeeConfig.IsEnable_COSTCENTERAPPLICABLE = Convert.ToBoolean(jsonObj.GetValue("EnableMAPP_COSTCENTERAPPLICABLE").ToString());
                                                        EmployeeConfig.CompanyName = jsonObj.GetValue("CompanyName").ToString();
                                                        EmployeeConfig.DisableMarkInMarkOut = Convert.ToBoolean(jsonObj.GetValue("EnableDisable_MarkInMarkoutButtons"));
                                                        EmployeeConfig.ShowRemarks_MarkInMarkout = Convert.ToBoolean(jsonObj.GetValue("ShowRemarks_MarkInMarkout"));
                                                        EmployeeConfig.EnableLocationService = Convert.ToBoolean(jsonObj.GetValue("EnableLocationService"));
                                                        
                                                        
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Android.Util.Log.Debug("Error", ex.Message);
                                                    }


                                                    string _menus = "";
                                                    try
                                                    {
                                                        // If GroupMenus is missing, GetValue returns null
                                                        // and ToString throws. The empty catch leaves _menus
                                                        // as "", which triggers the fallback below.
                                                        _menus = jsonObj.GetValue("GroupMenus").ToString();
                                                    }
                                                    catch (Exception ex)
                                                    {

                                                    }
                                                    // Without grouped menus, the flat Menus array is
                                                    // wrapped in one PERSONAL group. For example, Menus
                                                    // [{"A":1}] becomes
                                                    // [{"MenuCode":"PERSONAL","GroupMenuName":"Personal","Menus":[{"A":1}]}],
                                                    // so MenuListData always holds a list of groups.
                                                    if (_menus == null || _menus == "" || _menus == "[]")
                                                    {
                                                        _menus = jsonObj.GetValue("Menus").ToString();
                                                        _menus = "[{\"MenuCode\":\"PERSONAL\",\"GroupMenuName\":\"Personal\",\"Menus\":" + _menus + "}]";
                                                    }
                                                    JArray arrayMenu = JArray.Parse(_menus);
                                                    EmployeeConfig.MenuListData = arrayMenu;
                                               

                                                    // EmpImg is read as a base64 string into bytes. An
                                                    // empty array makes CreateProfImgFile delete the
                                                    // local image instead of writing one.
                                                    EmployeeConfig.ProfImg = JsonConvert.DeserializeObject<byte[]>(jsonObj.GetValue("EmpImg").ToString());

                                                    await CreateProfImgFile();


                                                        string Url_withsession = EmployeeConfig.ServiceUrl + "Login.asmx/EmployeeLogin";

                                                        // The web view posts the sign-in as a form, so the password stays out of URLs, logs and history.
                                                        string fields_ = "";
                                                        // Each value is HTML-encoded before it goes into a
                                                        // value attribute, so a password such as a"&b is
                                                        // written as a&quot;&amp;b and cannot end the
                                                        // attribute early.
                                                        foreach (var field in new Dictionary<string, string> { { "companycode", EmployeeConfig.CompCode }, { "loginuserid", LoginId.Text }, { "pswd", Password.Text }, { "dbname", EmployeeConfig.DB } })
                                                            fields_ += "<input type=\"hidden\" name=\"" + field.Key + "\" value=\"" + System.Net.WebUtility.HtmlEncode(field.Value) + "\" />";
                                                        // The generated page holds only the hidden form and
                                                        // a script that submits it straight away, so loading
                                                        // the HTML sends the POST.
                                                        myWebviewLogin.Source = new HtmlWebViewSource { Html = "<form method=\"post\" action=\"" + Url_withsession.Trim() + "\">" + fields_ + "</form><script>document.forms[0].submit();</script>" };

                                                    Android.Util.Log.Info("TalroTra", "Sessions Created");

                                                    // Set before the update runs. A failed UpdateFile is
                                                    // caught below, yet navigation still happens because
                                                    // the flag is already true.
                                                    UnzipDownloadcomplete = true;

                                                    try
                                                    {
                                                        // The update runs only when the file version is old
                                                        // and a path was returned. On success, both the
                                                        // install and update version numbers become the
                                                        // latest number and are saved; on an exception, the
                                                        // stored versions stay unchanged.
                                                        if (CurrentUpdateVersionIsOld)
                                                        {
                                                            if (UpdateVersion_path != "")
                                                            {
                                                                await UpdateFile(UpdateVersion_path);
																VersionConfig.FileVersion_Update =LatestVersionNo_Update;
																VersionConfig.FileVersion_Install =LatestVersionNo_Update;
																VersionConfig.SaveVersionConfig();
                                                            }
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                    
                                                    

                                                    if (UnzipDownloadcomplete == true)
                                                    {
                                                        // Marks the login complete and persists
                                                        // EmployeeConfig before RootPage is pushed as a
                                                        // modal page over this one.
                                                        VersionConfig.UpdateRequired = false;
                                                        EmployeeConfig.IsLoggedIn = true;
                                                        EmployeeConfig.Save();
                                                  
                                                        RootPage HomePage = new RootPage();

                                                        await Navigation.PushModalAsync(HomePage);
                                                        Android.Util.Log.Info("TalroTra", "Navigating to Home page");
                                                    }


                                                }
                                                else
                                                {
                                                    // The server answered, but IsSuccess was not "True";
                                                    // its Msg explains the refusal.
                                                    await DisplayAlert("Error", jsonObj.GetValue("Msg").ToString(), "Ok");

                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlert("Error", jsonObj.GetValue("Msg").ToString(), "Ok");

                                            }
                                        }
                                        else
                                        {
                                            // A non-success HTTP status shows the response's
                                            // reason phrase instead of a server message.
                                            await DisplayAlert("Error", response.ReasonPhrase.ToString(), "Ok");

                                        }
                                    }
                                }

                            }
                            LoaderProgressLogin.IsRunning = false;
                            LoaderProgressLogin.IsVisible = false;

                        }

                        else
                        {
                            await DisplayAlert("Error", "Please Check your Internet Connection", "Ok");

                            LoaderProgressLogin.IsRunning = false;
                            LoaderProgressLogin.IsVisible = false;

                        }


                    }
                    catch (Exception ex)
                    {

                        // Errors after validation, from config loading through navigation, end
                        // here; the outer finally still pops the popup.
                        await DisplayAlert("Error", ex.Message, "Ok");


                        LoaderProgressLogin.IsRunning = false;
                        LoaderProgressLogin.IsVisible = false;


                    }

                }

            }
            catch (Exception ex)
            {
                // Catches errors from the validation branch, which runs outside the inner try.
                await DisplayAlert("Error", ex.Message, "Ok");

            }
            finally
            {

                // Runs on every path, including a validation failure where no popup was pushed.
                // That is why PopPopupAsync has its own try whose errors are ignored.
                LoaderProgressLogin.IsRunning = false;
                LoaderProgressLogin.IsVisible = false;

                // Hide Loader....
                try
                {
                    await Navigation.PopPopupAsync();
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Downloads the zip at path into memory, saves it as HRM/Update.zip (replacing any earlier
        /// copy), then reopens it and unpacks each entry into HRM/Install. Any exception is logged
        /// and rethrown to the caller.
        /// </summary>
        public async Task UpdateFile(string path)
        {
            try
            {
				Android.Util.Log.Info("TalroTra", "Starting Update file");
				HttpClient client = new HttpClient();
                IFolder rootFolder = FileSystem.Current.LocalStorage;
				Android.Util.Log.Info("TalroTra", "start download update" + DateTime.Now.ToString());
				Android.Util.Log.Info("TalroTra", "file path to update : "+path);
                // The whole archive is held in memory as one byte array before it is written to
                // disk.
                var updatefiles = await client.GetByteArrayAsync(path);
                client.Dispose();
				Android.Util.Log.Info("TalroTra", "end download update" + DateTime.Now.ToString());
                IFolder folder = await rootFolder.CreateFolderAsync("HRM", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync("Update.zip", CreationCollisionOption.ReplaceExisting);
                IFolder installFolder = await folder.CreateFolderAsync("Install", CreationCollisionOption.OpenIfExists);
                using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    await stream.WriteAsync(updatefiles, 0, updatefiles.Length);
                }
                using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    using (ZipArchive archive = new ZipArchive(stream))
                    {
                        // The install path is normalized with exactly one trailing separator, so
                        // the prefix test below matches whole folder names. For example, with base
                        // /d/HRM/Install/, the entry ../InstallX/a resolves to /d/HRM/InstallX/a,
                        // which does not start with the base and is skipped.
                        string installBasePath = Path.GetFullPath(installFolder.Path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        for (int i = 0; i < archive.Entries.Count; i++)
                        {
                            var entry = archive.Entries[i];
                            string entryTargetPath = Path.GetFullPath(Path.Combine(installFolder.Path, entry.FullName));
                            if (!entryTargetPath.StartsWith(installBasePath, StringComparison.Ordinal))
                            {
                                Android.Util.Log.Info("TalroTra", "Skipping zip entry outside install folder : " + entry.FullName);
                                continue;
                            }
                            // Entries with a slash go into a subfolder named by their directory
                            // part. For example, Images/a.png opens or creates the Images folder
                            // and writes a.png inside it, and deeper paths create the nested
                            // folders too.
                            if (entry.FullName.Contains("/"))
                            {
                                // Entries with a compressed length of 0, such as directory entries
                                // like Images/, only create the folder; no file is written for
                                // them.
                                IFolder subfolder = await installFolder.CreateFolderAsync(Path.GetDirectoryName(entry.FullName), CreationCollisionOption.OpenIfExists);

                                //Code for extract only files from zip file 

                                if (!entry.CompressedLength.Equals(0))
                                {
                                    IFile zipEntryFile = await subfolder.CreateFileAsync(entry.Name, CreationCollisionOption.ReplaceExisting);
                                    using (Stream outPutStream = await zipEntryFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                                    {
                                        using (Stream entryStream = entry.Open())
                                            entryStream.CopyTo(outPutStream);
                                        outPutStream.Flush();
                                    }
                                }

                            }
                            else
                            {



                                // Root-level entries are written straight into Install, again
                                // skipping any whose compressed length is 0.
                                if (!entry.CompressedLength.Equals(0))
                                {
                                    IFile zipEntryFile = await installFolder.CreateFileAsync(entry.Name, CreationCollisionOption.ReplaceExisting);
                                    using (Stream outPutStream = await zipEntryFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                                    {
                                        using (Stream entryStream = entry.Open())
                                            entryStream.CopyTo(outPutStream);
                                        outPutStream.Flush();
                                    }
                                }
                            }

                        }
                    }
					Android.Util.Log.Info("TalroTra", "Update  file  completed " + DateTime.Now.ToString());
                    // Sets the same navigation gate that BtnLogin_Clicked checks after awaiting
                    // this method.
                    UnzipDownloadcomplete = true;
                } 
            }
            catch (Exception ex)
            {
                Android.Util.Log.Info("TalroTra", "Error On Update File " + ex.Message);
                // Rethrown after logging so the caller decides what to do. BtnLogin_Clicked
                // catches it without changing the version numbers.
                throw;
            }
        }
    }




}
