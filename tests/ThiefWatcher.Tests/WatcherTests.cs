/*
 * Checks what the Watcher keeps across restarts: each test closes a Watcher, opens a new one
 * through the Rig, and asserts on what the new one loads. Cameras are kept as connection strings,
 * and protocols in a protocols section, both in the executable's configuration read through
 * ConfigurationManager.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetWaveProtocol;
using ThiefWatcher.Configuration;
using ThiefWatcher.Properties;
using Xunit;

namespace ThiefWatcher.Tests
{
    public class WatcherTests
    {
        [Fact]
        public void ACameraIsAddedShownLiveSetUpSavedCreatedBackAndRemoved()
        {
            using (var rig = new Rig())
            {
                Watcher watcher = rig.Watcher();
                // Parameters are saved first, so the photo count of 4 can be checked after the
                // restart.
                Assert.Null(Rig.SetParameters(watcher, photos: "4"));
                Assert.Null(watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret"));
                Assert.Equal(UIResources.ERR_DUPLICATEPID, watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret"));
                Assert.Equal(UIResources.ERR_NOID, watcher.AddCamera("", "NetWave", rig.CameraUrl, "admin", "secret"));
                watcher.Close();

                // The new Watcher recreates the door camera as a NetWaveCamera from its saved
                // connection string.
                watcher = rig.Watcher();
                Assert.Equal("4", Rig.Find<TextBox>(watcher, "tbPhotos").Text);
                CameraView view = Rig.Views(watcher).Single();
                Assert.Equal("door", view.ID);
                Assert.IsType<NetWaveCamera>(view.Camera);
                Rig.Find<Button>(view, "btnStart").PerformClick();
                Assert.NotNull(view.Frame);

                // The camera now reports code 8; btnSettings reloads it and shrinks the picture
                // box, and SaveCamera writes resolution=8 into the saved connection string.
                rig.Camera.Resolution = 8;
                Rig.Find<Button>(view, "btnSettings").PerformClick();
                Assert.Equal(160, Rig.Find<PictureBox>(view, "pbFrame").Width);
                watcher.SaveCamera(view);
                Assert.Contains("resolution=8", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                    .ConnectionStrings.ConnectionStrings["door"].ConnectionString);
                watcher.Close();

                watcher = rig.Watcher();
                // After another restart, the saved code 8 gives a camera 320 wide.
                Assert.Equal(320, Rig.Views(watcher).Single().Camera.Width);
                // RemoveCamera also deletes the connection string, so the next Watcher shows no
                // view and the configuration has no door entry.
                watcher.RemoveCamera(Rig.Views(watcher).Single());
                watcher.Close();

                watcher = rig.Watcher();
                Assert.Empty(Rig.Views(watcher));
                Assert.Null(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["door"]);
            }
        }

        [Fact]
        public void ParametersComeBackAfterARestartWithTheCamerasAndABadNumberSavesNothing()
        {
            using (var rig = new Rig())
            {
                Watcher watcher = rig.Watcher();
                Assert.Null(watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret"));
                watcher.Close();

                watcher = rig.Watcher();
                // Only a start date is given, so the end picker comes back unchecked.
                DateTime start = new DateTime(2026, 1, 2, 3, 4, 0);
                Assert.Null(Rig.SetParameters(watcher, "Arduino simple trigger", "port=/dev/ttyS0", "Lync", "sip:ann@home.org",
                    "Folder storage", rig.Root, "3", "5", start));
                watcher.Close();

                watcher = rig.Watcher();
                Assert.Equal("Lync", Rig.Find<ComboBox>(watcher, "cbAlarm").SelectedItem.ToString());
                Assert.Equal(rig.Root, Rig.Find<TextBox>(watcher, "tbStorageCon").Text);
                Assert.Equal("3", Rig.Find<TextBox>(watcher, "tbPhotos").Text);
                Assert.Equal(start, Rig.Find<DateTimePicker>(watcher, "dtStart").Value);
                Assert.False(Rig.Find<DateTimePicker>(watcher, "dtEnd").Checked);
                Assert.Equal("door", Rig.Views(watcher).Single().ID);

                // A photo count that is not a number, or an empty seconds value, returns
                // ERR_BADNUMBER and saves nothing, so the Watcher opened after the close still has
                // the alarm saved earlier.
                Assert.Equal(UIResources.ERR_BADNUMBER, Rig.SetParameters(watcher, photos: "many"));
                Assert.Equal(UIResources.ERR_BADNUMBER, Rig.SetParameters(watcher, seconds: ""));
                watcher.Close();
                Assert.Equal("Lync", Rig.Find<ComboBox>(rig.Watcher(), "cbAlarm").SelectedItem.ToString());
            }
        }

        [Fact]
        public void AProtocolAssemblyIsRegisteredOnceListedChosenAndSaved()
        {
            // Removes the Lync entry from the file on disk and from the section already loaded in
            // memory, so the Watcher starts without it; Single fails if the entry is missing or
            // listed twice.
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (ProtocolCollection protocols in new[] { config.GetSection(Resources.STR_PROTOCOLSECTION),
                ConfigurationManager.GetSection(Resources.STR_PROTOCOLSECTION) }.Select(s => ((ProtocolsSection)s).Protocols))
                protocols.RemoveAt(Enumerable.Range(0, protocols.Count).Single(i => protocols[i].Name == "Lync"));
            config.Save(ConfigurationSaveMode.Full);
            using (var rig = new Rig())
            {
                Watcher watcher = rig.Watcher();
                Assert.DoesNotContain("Lync", Rig.Find<ComboBox>(watcher, "cbAlarm").Items.Cast<object>().Select(p => p.ToString()));
                // The Lync assembly is added twice and WatcherCommons once, yet the alarm list
                // must hold Lync exactly once.
                foreach (string file in new[] { "LyncProtocol.dll", "LyncProtocol.dll", "WatcherCommons.dll" })
                    watcher.AddProtocols(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
                Assert.Single(Rig.Find<ComboBox>(watcher, "cbAlarm").Items.Cast<object>(), p => p.ToString() == "Lync");
                Assert.Null(Rig.SetParameters(watcher, alarm: "Lync"));
                watcher.Close();

                // A Watcher opened after the close still selects Lync, so both the registration
                // and the choice were saved.
                Assert.Equal("Lync", Rig.Find<ComboBox>(rig.Watcher(), "cbAlarm").SelectedItem.ToString());
                // The saved section holds five protocols again, with Lync back under the alarm
                // class and its assembly-qualified type name.
                Assert.Equal(5, Protocols().Count);
                Assert.Equal("alarm", Protocols().GetByName("Lync").Class);
                Assert.Equal("LyncProtocol.LyncAlarmChannel, LyncProtocol", Protocols().GetByName("Lync").ProtocolType);
            }
        }

        static ProtocolCollection Protocols()
        {
            return ((ProtocolsSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                .GetSection(Resources.STR_PROTOCOLSECTION)).Protocols;
        }
    }
}
