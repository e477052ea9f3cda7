/*
 * Implements IDownloadManager and registers it with Xamarin.Forms' DependencyService through the
 * assembly attribute, so callers reach it through DependencyService rather than by constructing
 * it. It offers two HTTP helpers. The first asks the server under EmployeeConfig.ServiceUrl about
 * file and apk versions. The second saves any URL's bytes into local storage. Both block the
 * calling thread on .Result, catch every exception, log it under one tag, and report failure only
 * as null or false.
 */
using System;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using PCLStorage;
using Xamarin.Forms;

[assembly: Dependency(typeof(WelroBex.DownloadManager))]
namespace WelroBex
{
    public class DownloadManager : IDownloadManager
    {
        /// <summary>
        /// Returns the server's reply (filepath, latestVersionNumber_file, IsOldVersion_file,
        /// IsOldVersion_apk) as a JObject, or null when it can't be had.
        /// </summary>
        public object CheckLatestFileVersion(string fileVersion, string apkVersion)
        {
            try
            {
                // ServiceUrl is expected to end with its separator, because the service path is
                // appended straight to it. The %22 sequences are encoded quotes, so fileVersion
                // "3" and apkVersion "1" give versionInfo={"FileVersion":"3","ApkVersion":"1"}.
                string Url_ = EmployeeConfig.ServiceUrl + "Login.asmx/CheckLatestFileVersion?versionInfo={%22FileVersion%22:%22" + fileVersion + "%22,%22ApkVersion%22:%22" + apkVersion + "%22}";
                using (HttpClient client = new HttpClient())
                {
                    using (HttpResponseMessage response = client.GetAsync(Url_).Result)
                    {
                        // A non-success status gives the same null as an exception, so callers
                        // cannot tell the two apart.
                        if (!response.IsSuccessStatusCode)
                            return null;
                        // The body must be a JSON object. An array or non-JSON text makes
                        // JObject.Parse throw, which the catch below turns into null.
                        return JObject.Parse(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Info("TalroTra", "Version check error " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Saves the file at url as fileName in local storage's Download folder; true when saved.
        /// </summary>
        public bool Download(string url, string fileName)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The whole file is held in memory before any folder or file is touched, so a
                    // failed download leaves an earlier file of that name as it was.
                    byte[] data = client.GetByteArrayAsync(url).Result;
                    IFolder folder = FileSystem.Current.LocalStorage.CreateFolderAsync("Download", CreationCollisionOption.OpenIfExists).Result;
                    // ReplaceExisting gives a fresh empty file, so a shorter download leaves no
                    // tail of the old content.
                    IFile file = folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting).Result;
                    using (Stream stream = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    Android.Util.Log.Info("TalroTra", "Downloaded " + file.Path);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Info("TalroTra", "Download error " + ex.Message);
                return false;
            }
        }
    }
}
