/*
 * Keeps the installed and updated bundle versions and an update flag in their own JSON file, using
 * EmployeeConfig's local file helpers. When no file exists, LoadVersionConfig keeps the defaults
 * of "0", "0" and false. ApkVersionCode is neither saved nor loaded here, so it stays "1" unless
 * changed in memory.
 */
using Newtonsoft.Json.Linq;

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
            string saved = EmployeeConfig.ReadLocalFile(FileName);
            if (saved == null)
                return;
            JObject versions = JObject.Parse(saved);
            // A missing string key reads as null, but a file without UpdateRequired makes the bool
            // cast below throw.
            FileVersion_Install = (string)versions["FileVersion_Install"];
            FileVersion_Update = (string)versions["FileVersion_Update"];
            UpdateRequired = (bool)versions["UpdateRequired"];
        }

        public static void SaveVersionConfig()
        {
            JObject versions = new JObject
            {
                ["FileVersion_Install"] = FileVersion_Install,
                ["FileVersion_Update"] = FileVersion_Update,
                ["UpdateRequired"] = UpdateRequired
            };
            // Like EmployeeConfig.Save, this replaces the whole file each time.
            EmployeeConfig.WriteLocalFile(FileName, versions.ToString());
        }
    }
}
