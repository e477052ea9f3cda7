/*
 * Holds the app's settings and signed-in employee as process-wide static properties that any page
 * reads and writes directly. Persistence works by reflection. Save reads each property named in
 * SavedValues and writes them all as one JSON object, and Load sets back every property named in
 * that file. Properties left out of SavedValues, such as the encoded credentials, images, menu
 * data and notification flags, last only until the process ends. ReadLocalFile and WriteLocalFile
 * block on PCLStorage tasks and are also used by VersionConfig, whereas Delete awaits them.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PCLStorage;

namespace WelroBex
{
    /// <summary>
    /// The app's settings and the signed-in employee, shared by every page. Save writes the
    /// registration and login values to EmployeeConfig.json in local storage; Load reads them back.
    /// </summary>
    public static class EmployeeConfig
    {
        const string FileName = "EmployeeConfig.json";

        /// <summary>
        /// Each name must match a public static property exactly, because GetProperty returns null
        /// for a misspelt one and Save then throws. A property is persisted only once its name is
        /// added here.
        /// </summary>
        static readonly string[] SavedValues =
        {
            "SettingUrl", "AppUrl", "ServiceUrl", "RawUrl", "FolderName", "IsEnable_Https", "CompCode", "Key", "DB", "DBTitle",
            "IsShowCompCode", "IsShowSoftKey", "IsShowDatabaseList", "RegValidation",
            "LoginUserID", "Pwd", "CompId", "EmpID", "PID", "EmployeeName", "Email", "Gender", "CompanyName",
            "ProfImgLastModifiedDate", "ProfImgServerdate", "CurrentServerDate", "IsLoggedIn", "IsEnable_COSTCENTERAPPLICABLE"
        };

        public static string SettingUrl { get; set; }
        public static string AppUrl { get; set; }
        public static string ServiceUrl { get; set; }
        public static string RawUrl { get; set; }
        public static string FolderName { get; set; }
        public static bool IsEnable_Https { get; set; }
        public static string CompCode { get; set; }
        public static string Key { get; set; }
        public static string DB { get; set; }
        public static string DBTitle { get; set; }
        public static bool IsShowCompCode { get; set; }
        public static bool IsShowSoftKey { get; set; }
        public static bool IsShowDatabaseList { get; set; }
        public static string RegValidation { get; set; }
        public static bool _IsCompCode { get; set; }
        public static bool _IsSoftKey { get; set; }
        public static bool _IsDBList { get; set; }
        public static bool IsRegisterfromSetting { get; set; }

        public static string LoginUserID { get; set; }
        public static string Pwd { get; set; }
        /// <summary>
        /// These two are not in SavedValues, so after a restart Load leaves them null.
        /// </summary>
        public static string LoginUserID_Encoded { get; set; }
        public static string Pwd_Encoded { get; set; }
        public static int CompId { get; set; }
        public static int EmpID { get; set; }
        public static int PID { get; set; }
        public static string EmployeeName { get; set; }
        public static string Email { get; set; }
        public static string Gender { get; set; }
        public static string CompanyName { get; set; }
        /// <summary>
        /// CompanyLogo, ProfImg and MenuListData below are not saved either, so they are filled
        /// only within the process that set them.
        /// </summary>
        public static byte[] CompanyLogo { get; set; }
        public static byte[] ProfImg { get; set; }
        public static string ProfImgLastModifiedDate { get; set; }
        public static string ProfImgServerdate { get; set; }
        public static string CurrentServerDate { get; set; }
        public static bool IsDummyImg { get; set; }
        public static JArray MenuListData { get; set; }
        public static string AndroidUniqueDeviceId { get; set; }
        public static string FCMRegistrationToken { get; set; }
        public static string FilePathToUpdate { get; set; }
        public static string DashboardUrl { get; set; }
        public static string MyLeaveUrl { get; set; }
        public static string ApproveLeaveUrl { get; set; }
        public static bool IsEnable_COSTCENTERAPPLICABLE { get; set; }
        public static bool DisableMarkInMarkOut { get; set; }
        public static bool ShowRemarks_MarkInMarkout { get; set; }
        public static bool EnableLocationService { get; set; }

        /// <summary>
        /// IsLoggedIn is persisted; RootPage's logout sets it false and saves, so the next Load
        /// sees the signed-out state.
        /// </summary>
        public static bool IsLoggedIn { get; set; }
        public static bool IsNotification { get; set; }
        public static bool IsApproveLeave { get; set; }
        public static bool IsMyLeave { get; set; }
        public static bool FromNotification { get; set; }
        public static bool IsApproveAttReg { get; set; }
        public static bool IsMyAttReg { get; set; }
        public static bool IsApproveReim { get; set; }
        public static bool IsMyReim { get; set; }
        public static string NotificationType { get; set; }

        public static void Save()
        {
            JObject settings = new JObject();
            foreach (string name in SavedValues)
            {
                // GetValue takes null because these are static properties with no instance.
                object value = typeof(EmployeeConfig).GetProperty(name).GetValue(null);
                // Strings become JSON strings, ints numbers and bools true/false. A null string is
                // written as an explicit JSON null rather than left out, so Load restores it as
                // null.
                settings[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
            // The file is rewritten whole each time, holding exactly the SavedValues names.
            WriteLocalFile(FileName, settings.ToString());
        }

        /// <summary>
        /// Leaves every value as it is when nothing is saved.
        /// </summary>
        public static void Load()
        {
            string saved = ReadLocalFile(FileName);
            // With no saved file, every property keeps its current value, such as null strings,
            // false and 0.
            if (saved == null)
                return;
            // Every property in the file is applied in turn. A name in the file that matches no
            // property makes GetProperty return null and SetValue throw, which can leave earlier
            // properties already set.
            foreach (JProperty value in JObject.Parse(saved).Properties())
            {
                var property = typeof(EmployeeConfig).GetProperty(value.Name);
                // ToObject converts to the declared type, so JSON 12 for CompId becomes int 12.
                // JSON null only ever comes from Save for strings, where it turns back into null.
                property.SetValue(null, value.Value.ToObject(property.PropertyType));
            }
        }

        /// <summary>
        /// The text of a file in local storage, or null when there is no such file.
        /// </summary>
        internal static string ReadLocalFile(string name)
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            // A folder of that name, not only a missing entry, also gives null, since only
            // FileExists passes.
            if (folder.CheckExistsAsync(name).Result != ExistenceCheckResult.FileExists)
                return null;
            using (Stream stream = folder.GetFileAsync(name).Result.OpenAsync(PCLStorage.FileAccess.Read).Result)
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        internal static void WriteLocalFile(string name, string text)
        {
            // ReplaceExisting truncates, so a shorter text leaves no tail of the previous content.
            IFile file = FileSystem.Current.LocalStorage.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting).Result;
            using (Stream stream = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
            using (StreamWriter writer = new StreamWriter(stream))
            {
                // The writer is disposed before the stream, as the using blocks nest, so its
                // buffered text is flushed before the file closes.
                writer.Write(text);
            }
        }

        /// <summary>
        /// Returns false when nothing was saved and true after deleting. The static values in
        /// memory stay as they are.
        /// </summary>
        public static async Task<bool> Delete()
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            if (await folder.CheckExistsAsync(FileName) != ExistenceCheckResult.FileExists)
                return false;
            IFile file = await folder.GetFileAsync(FileName);
            await file.DeleteAsync();
            return true;
        }

        /// <summary>
        /// Deletes the saved profile image, so that the next login fetches it again.
        /// </summary>
        public static void DeleteProfileImage()
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            // The path is relative to the local storage root. Checking first means a missing image
            // is not an error.
            if (folder.CheckExistsAsync("HRM/Install/Images/profimg.png").Result == ExistenceCheckResult.FileExists)
                folder.GetFileAsync("HRM/Install/Images/profimg.png").Result.DeleteAsync().Wait();
            // The date is cleared even when no file existed, but it reaches the saved file only on
            // the next Save.
            ProfImgLastModifiedDate = "";
        }

        /// <summary>
        /// Asks the server, without waiting, to drop this employee's temp download files.
        /// </summary>
        public static async void DeleteTmpFileOnServer()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // EmpID is sent as the file name, so EmpID 42 gives
                    // fileInfo={"FileName":"42"}. As async void, the method returns to its caller
                    // at this await, and neither the reply nor any error ever reaches that caller.
                    await client.GetAsync(ServiceUrl + "PaySlip.asmx/DeleteServerFiles?fileInfo={%22FileName%22:%22" + EmpID + "%22}");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
