using System;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using NetWaveProtocol;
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
                Assert.Null(Rig.SetParameters(watcher, photos: "4"));
                Assert.Null(watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret"));
                Assert.Equal(UIResources.ERR_DUPLICATEPID, watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret"));
                Assert.Equal(UIResources.ERR_NOID, watcher.AddCamera("", "NetWave", rig.CameraUrl, "admin", "secret"));
                watcher.Close();

                watcher = rig.Watcher();
                Assert.Equal("4", Rig.Find<TextBox>(watcher, "tbPhotos").Text);
                CameraView view = Rig.Views(watcher).Single();
                Assert.Equal("door", view.ID);
                Assert.IsType<NetWaveCamera>(view.Camera);
                Rig.Find<Button>(view, "btnStart").PerformClick();
                Assert.NotNull(view.Frame);

                rig.Camera.Resolution = 8;
                Rig.Find<Button>(view, "btnSettings").PerformClick();
                Assert.Equal(160, Rig.Find<PictureBox>(view, "pbFrame").Width);
                watcher.SaveCamera(view);
                Assert.Contains("resolution=8", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                    .ConnectionStrings.ConnectionStrings["door"].ConnectionString);
                watcher.Close();

                watcher = rig.Watcher();
                Assert.Equal(320, Rig.Views(watcher).Single().Camera.Width);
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

                Assert.Equal(UIResources.ERR_BADNUMBER, Rig.SetParameters(watcher, photos: "many"));
                Assert.Equal(UIResources.ERR_BADNUMBER, Rig.SetParameters(watcher, seconds: ""));
                watcher.Close();
                Assert.Equal("Lync", Rig.Find<ComboBox>(rig.Watcher(), "cbAlarm").SelectedItem.ToString());
            }
        }
    }
}
