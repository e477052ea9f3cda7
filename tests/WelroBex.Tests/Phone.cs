using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AndroidHost;
using PCLStorage;
using WelroBex;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelroBex.Tests
{
    /// <summary>
    /// The phone stand-in's platform and the HR server stand-in, started once on a free port,
    /// with the app's local storage in a temp folder of the tests' own.
    /// </summary>
    static class Phone
    {
        public static readonly string Host;
        public static readonly List<string> Opened = new List<string>();

        /// <summary>A services root where nothing listens, as when the server can't be reached.</summary>
        public const string Unreachable = "http://127.0.0.1:1/easypay/HRM_APP/Services/";

        public const string Refused = "alert Error: Connection refused (127.0.0.1:1) [Ok]";

        static Phone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("welrobex-tests").FullName);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HrmServer.Server.Start(port);
            Host = "127.0.0.1:" + port;
            Platform.Output = line => { lock (Opened) Opened.Add(line); };
        }

        public static string Storage => FileSystem.Current.LocalStorage.Path;

        /// <summary>The app as newly installed: no saved files, no settings in memory, no alerts; this test's thread is the phone's main thread.</summary>
        public static void Fresh()
        {
            Platform.Init();
            foreach (string entry in Directory.GetFileSystemEntries(Storage))
            {
                if (Directory.Exists(entry))
                    Directory.Delete(entry, true);
                else
                    File.Delete(entry);
            }
            foreach (PropertyInfo property in typeof(EmployeeConfig).GetProperties(BindingFlags.Public | BindingFlags.Static))
                property.SetValue(null, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            VersionConfig.FileVersion_Install = VersionConfig.FileVersion_Update = "0";
            while (Platform.Answer("")) { }
            Platform.Alerts.Clear();
            lock (Opened)
                Opened.Clear();
        }

        /// <summary>The top modal page, else the main page.</summary>
        public static Page Top => Application.Current.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current.MainPage;

        public static string LastAlert => Platform.Alerts.LastOrDefault();

        /// <summary>Waits for the condition, putting the page on top on screen and running the main thread as the phone does.</summary>
        public static void Until(Func<bool> condition, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Platform.ScreenPage();
                if (clock.Elapsed.TotalSeconds > 20)
                    throw new TimeoutException("waited for " + what);
                Platform.Pump(20);
            }
        }

        public static void AlertShown(string alert)
        {
            Until(() => Platform.Alerts.Contains(alert), alert + " (alerts: " + string.Join("; ", Platform.Alerts) + ")");
        }

        /// <summary>Starts the app as the phone does.</summary>
        public static Page Start()
        {
            new App();
            return Application.Current.MainPage;
        }

        /// <summary>Taps the Login page's gear, which opens the saved settings.</summary>
        public static Startup OpenSettings(Login login)
        {
            Image setting = Named<Image>(login, "Setting");
            setting.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(setting);
            return (Startup)Top;
        }

        public static T Named<T>(Page page, string name) where T : Element
        {
            return page.FindByName<T>(name);
        }

        public static T Field<T>(object owner, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = owner.GetType().GetField(name, flags);
            return (T)(field != null ? field.GetValue(owner) : owner.GetType().GetProperty(name, flags).GetValue(owner));
        }

        /// <summary>Registers a fresh app with the company (and its database, where asked) and returns the Login page.</summary>
        public static Login Register(string company = "WELRO", int database = 0)
        {
            Fresh();
            var startup = (Startup)Start();
            Named<Entry>(startup, "txtHostUrl").Text = Host;
            Named<Button>(startup, "btnReg").SendClicked();
            Until(() => Named<Entry>(startup, "txtCompanyCode").IsVisible, "the company code");
            Named<Entry>(startup, "txtCompanyCode").Text = company;
            Named<Button>(startup, "btnReg").SendClicked();
            Until(() => Named<Picker>(startup, "DatabaseList").Items.Count > 0, "the databases");
            Named<Picker>(startup, "DatabaseList").SelectedIndex = database;
            Named<Button>(startup, "btnReg").SendClicked();
            Until(() => Top is Login, "Login");
            return (Login)Top;
        }

        public static void TypeLogin(Login login, string loginId, string password)
        {
            Named<Entry>(login, "LoginId").Text = loginId;
            Named<Entry>(login, "Password").Text = password;
            Named<Button>(login, "btnLogin").SendClicked();
        }

        /// <summary>Registers, logs in and returns the home page.</summary>
        public static RootPage LogIn(string loginId = "asha", string password = "asha@123", int database = 0)
        {
            TypeLogin(Register("WELRO", database), loginId, password);
            Until(() => Top is RootPage, "the home page (alerts: " + string.Join("; ", Platform.Alerts) + ")");
            return (RootPage)Top;
        }

        /// <summary>Taps the menu entry with this title and returns the page it opens.</summary>
        public static Page Open(RootPage root, string title)
        {
            var groups = ((IEnumerable<GroupedMenu>)root.menuList.ItemsSource).ToList();
            int group = groups.FindIndex(g => g.Any(m => m.Title == title));
            root.menuList.NotifyRowTapped(group, groups[group].ToList().FindIndex(m => m.Title == title), null);
            return ((NavigationPage)root.Detail).CurrentPage;
        }

        public static IEnumerable<T> Rows<T>(ListView list)
        {
            return ((System.Collections.IEnumerable)list.ItemsSource).Cast<T>();
        }
    }
}
