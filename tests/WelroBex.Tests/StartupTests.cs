/*
 * Drives the registration and settings page through a simulated phone: each test prepares storage
 * with Fresh or LogIn, takes the first page from Start, finds controls by name and presses them,
 * and checks labels, alerts, the page on top and the values stored in EmployeeConfig. Registration
 * moves through stages on repeated presses of btnReg (host, then company code, then a database or
 * a key), and each stage shows an inline message when its field is empty. Until wraps conditions
 * that only become true after the page finishes work started by a click, while direct asserts
 * cover checks that hold at once.
 */
using System.IO;
using System.Linq;
using AndroidHost;
using WelroBex;
using Xamarin.Forms;
using Xunit;
using static WelroBex.Tests.Phone;

namespace WelroBex.Tests
{
    public class StartupTests
    {
        [Fact]
        public void RegistrationAsksForCompanyCodeAndDatabaseThenOpensLogin()
        {
            Fresh();
            var startup = (Startup)Start();
            Named<Entry>(startup, "txtHostUrl").Text = Host;
            Named<Button>(startup, "btnReg").SendClicked();
            // The first press only reveals the company code field; the database picker stays
            // hidden until the company has been accepted.
            Until(() => Named<Entry>(startup, "txtCompanyCode").IsVisible, "the company code");
            Assert.False(Named<Picker>(startup, "DatabaseList").IsVisible);

            // Pressing again with the company code still empty gives an inline message and leaves
            // the stage unchanged.
            Named<Button>(startup, "btnReg").SendClicked();
            Assert.Equal("Please Enter Company Code", Named<Label>(startup, "lblCompanyCode").Text);

            Named<Entry>(startup, "txtCompanyCode").Text = "WELRO";
            Named<Button>(startup, "btnReg").SendClicked();
            Until(() => Named<Picker>(startup, "DatabaseList").IsVisible, "the databases");
            Assert.Equal(new[] { "Welro Live", "Welro Training" }, Named<Picker>(startup, "DatabaseList").Items);

            Named<Button>(startup, "btnReg").SendClicked();
            Assert.Equal("Please Select Database", Named<Label>(startup, "lblPicker1").Text);

            // Index 1 picks the second title, "Welro Training", whose stored database code is
            // WELRO_TRAIN rather than the title itself.
            Named<Picker>(startup, "DatabaseList").SelectedIndex = 1;
            Named<Button>(startup, "btnReg").SendClicked();
            Until(() => Top is Login, "Login");
            Assert.Equal("http://" + Host + "/easypay/HRM_APP/Services/", EmployeeConfig.ServiceUrl);
            Assert.Equal("WELRO_TRAIN", EmployeeConfig.DB);
            Assert.Equal("Welro Training", EmployeeConfig.DBTitle);
        }

        [Fact]
        public void EmptyHostUrlIsAskedFor()
        {
            Fresh();
            var startup = (Startup)Start();
            // A host of only spaces counts as empty, and the check shows the inline label without
            // raising any alert.
            Named<Entry>(startup, "txtHostUrl").Text = "  ";
            Named<Button>(startup, "btnReg").SendClicked();
            Assert.True(Named<Label>(startup, "lblHost").IsVisible);
            Assert.Equal("Please Enter Host URL", Named<Label>(startup, "lblHost").Text);
            Assert.Empty(Platform.Alerts);
        }

        [Fact]
        public void ServerRefusesTheSoftKeyAndUnknownCompany()
        {
            Fresh();
            var startup = (Startup)Start();
            // A host that already carries a path keeps it in place of "easypay", as asserted at
            // the end of this test.
            Named<Entry>(startup, "txtHostUrl").Text = Host + "/hr";
            Named<Button>(startup, "btnReg").SendClicked();
            Until(() => Named<Entry>(startup, "txtCompanyCode").IsVisible, "the company code");
            Named<Entry>(startup, "txtCompanyCode").Text = "NOSUCH";
            Named<Button>(startup, "btnReg").SendClicked();
            AlertShown("alert : Invalid Company Code [Ok]");

            Named<Entry>(startup, "txtCompanyCode").Text = "BEXLOG";
            Named<Button>(startup, "btnReg").SendClicked();
            // This company asks for a key instead of offering a database list.
            Until(() => Named<Entry>(startup, "txtSoftKey").IsVisible, "the key");
            Named<Button>(startup, "btnReg").SendClicked();
            Assert.Equal("Please Enter Key", Named<Label>(startup, "lblKey").Text);

            Named<Entry>(startup, "txtSoftKey").Text = "BEX-2026-KEY";
            Named<Button>(startup, "btnReg").SendClicked();
            // A rejected key leaves Startup on top, yet the service URL from the host stage is
            // already stored.
            AlertShown("alert : Invalid Key [Ok]");
            Assert.IsType<Startup>(Top);
            Assert.Equal("http://" + Host + "/hr/HRM_APP/Services/", EmployeeConfig.ServiceUrl);
        }

        [Fact]
        public void SavedSettingsOpenLoginAndContinueReturnsToIt()
        {
            // After LogIn there are saved settings, so Start opens Login instead of Startup.
            LogIn();
            var login = (Login)Start();
            Assert.Equal("asha", Named<Entry>(login, "LoginId").Text);
            Assert.True(Named<Image>(login, "Setting").IsVisible);

            var settings = OpenSettings(login);
            Assert.Equal(Host, Named<Entry>(settings, "txtHostUrl").Text);
            // With saved settings the host cannot be edited and btnReg is hidden, leaving
            // btnContinue as the way back to Login.
            Assert.False(Named<Entry>(settings, "txtHostUrl").IsEnabled);
            Assert.Equal("WELRO", Named<Entry>(settings, "txtCompanyCode").Text);
            Assert.Equal(new[] { "Welro Live" }, Named<Picker>(settings, "DatabaseList").Items);
            Assert.False(Named<Button>(settings, "btnReg").IsVisible);

            Named<Button>(settings, "btnContinue").SendClicked();
            Assert.IsType<Login>(Top);
        }

        [Fact]
        public void ResetClearsTheSavedSettings()
        {
            LogIn();
            var settings = OpenSettings((Login)Start());
            Named<Button>(settings, "btnReset").SendClicked();
            AlertShown("alert Reset: Do you wish to Reset Current Setting ? [Yes/No]");
            // An empty answer is neither Yes nor No, so the saved settings file must survive it.
            Platform.Answer("");
            Platform.Pump(200);
            Assert.True(File.Exists(Path.Combine(Storage, "EmployeeConfig.json")), "a dismissed question resets nothing");

            Named<Button>(settings, "btnReset").SendClicked();
            // The second question is awaited before it is answered, because it may appear only
            // after the click has been handled.
            Until(() => Platform.HasPendingAlert, "the question");
            Platform.Answer("Yes");
            Until(() => Named<Button>(settings, "btnReg").IsVisible, "the reset");
            Assert.True(Named<Entry>(settings, "txtHostUrl").IsEnabled);
            Assert.Equal("", Named<Entry>(settings, "txtHostUrl").Text);
            // Answering Yes deletes the saved file, so the next Start falls back to Startup.
            Assert.False(File.Exists(Path.Combine(Storage, "EmployeeConfig.json")));
            Assert.IsType<Startup>(Start());
        }

        [Fact]
        public void BackButtonAsksBeforeLeaving()
        {
            Fresh();
            var startup = Start();
            // True means the page handled the back press itself; answering No keeps the same page
            // as MainPage.
            Assert.True(startup.SendBackButtonPressed());
            AlertShown("alert Exit: Do you wan't to exit the App? [Yes/No]");
            Platform.Answer("No");
            Assert.Same(startup, Application.Current.MainPage);
        }
    }
}
