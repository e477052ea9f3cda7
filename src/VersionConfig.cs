using System.IO;
using Newtonsoft.Json.Linq;
using PCLStorage;

namespace WelroBex
{
    /// <summary>
    /// Versions of the installed page bundle and of this build, kept in VersionConfig.json beside
    /// the employee settings.
    /// </summary>
    public static class VersionConfig
    {
        const string FileName = "VersionConfig.json";

        public static string FileVersion_Install { get; set; } = "0";
        public static string FileVersion_Update { get; set; } = "0";
        public static string ApkVersionCode { get; set; } = "1";
        public static bool UpdateRequired { get; set; }

        public static void LoadVersionConfig()
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            if (folder.CheckExistsAsync(FileName).Result != ExistenceCheckResult.FileExists)
                return;
            using (Stream stream = folder.GetFileAsync(FileName).Result.OpenAsync(PCLStorage.FileAccess.Read).Result)
            using (StreamReader reader = new StreamReader(stream))
            {
                JObject versions = JObject.Parse(reader.ReadToEnd());
                FileVersion_Install = (string)versions["FileVersion_Install"];
                FileVersion_Update = (string)versions["FileVersion_Update"];
                UpdateRequired = (bool)versions["UpdateRequired"];
            }
        }

        public static void SaveVersionConfig()
        {
            JObject versions = new JObject
            {
                ["FileVersion_Install"] = FileVersion_Install,
                ["FileVersion_Update"] = FileVersion_Update,
                ["UpdateRequired"] = UpdateRequired
            };
            IFile file = FileSystem.Current.LocalStorage.CreateFileAsync(FileName, CreationCollisionOption.ReplaceExisting).Result;
            using (Stream stream = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(versions.ToString());
            }
        }
    }
}
