using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PhoneStandIn;
using TWClientApp;
using Xamarin.Forms;
using Xunit;

namespace ThiefWatcher.Tests
{
    public class ClientTests
    {
        static string Dropbox(Rig rig)
        {
            int port = NetWaveTests.FreePort();
            rig.Run("dropbox/dropbox.py", port.ToString(), rig.Root, "token");
            return "http://127.0.0.1:" + port + "/2";
        }

        static List<string> Screen(Page page)
        {
            try
            {
                return Phone.Describe(page);
            }
            catch (InvalidOperationException)
            {
                return new List<string>();
            }
        }

        static void Click(Page page, string text, Func<List<string>, bool> then)
        {
            ((IButtonController)Phone.Buttons(page).First(b => b.Text == text)).SendClicked();
            try
            {
                Rig.WaitFor(() => then(Screen(page)));
            }
            catch (TimeoutException)
            {
                throw new TimeoutException("after " + text + ": " + string.Join(" | ", Screen(page)));
            }
        }

        [Fact]
        public void TheClientFollowsAnAlarmFromConnectToEndAlarm()
        {
            SynchronizationContext xunit = SynchronizationContext.Current;
            using (var rig = new Rig())
            {
                string dropbox = Dropbox(rig);
                Watcher watcher = rig.Watcher();
                watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret");
                watcher.AddCamera("yard", "NetWave", rig.CameraUrl, "admin", "secret");
                Rig.SetParameters(watcher, "", "", "Lync", "sip:ann@home.org", "Folder storage", rig.Root);
                watcher.Alarm();
                File.WriteAllBytes(Path.Combine(rig.Folder, "door_PHOTO_20250102030400.jpg"), rig.Camera.Snapshot());
                File.WriteAllBytes(Path.Combine(rig.Folder, "door_PHOTO_20240102030400.jpg"), rig.Camera.Snapshot());
                File.WriteAllBytes(Path.Combine(rig.Folder, "yard_PHOTO_20250102030400.jpg"), rig.Camera.Snapshot());
                string saved = Path.Combine(rig.Root, "saved");
                Page page = Phone.Start(dropbox, "TW", saved, "token").MainPage;

                Click(page, "Connect", screen => screen.Contains("[door]"));
                Click(page, "door", screen => screen.Count(line => line.StartsWith("[Save")) == 2);
                List<string> dates = Screen(page).Where(line => line.Contains("/")).ToList();
                Assert.Equal(new[] { "02/01/2024 03:04", "02/01/2025 03:04" }, dates);

                Click(page, "Start", screen => screen.Contains("[Stop]") && screen.Any(line => line.StartsWith("image: ") && line != "image: none"));
                string frame = Screen(page).First(line => line.StartsWith("image: "));
                Rig.WaitFor(() => Screen(page).First(line => line.StartsWith("image: ")) != frame);
                Assert.True(Rig.Views(watcher)[0].Live);

                Click(page, "Photo", screen => screen.Count(line => line.StartsWith("[Save")) == 3);
                Click(page, "Save", screen => Phone.Alerts.Contains("Image Saved: The image has been saved"));
                Assert.True(File.Exists(Path.Combine(saved, "door_PHOTO_20240102030400.jpg")));
                Click(page, "Delete", screen => screen.Count(line => line.StartsWith("[Save")) == 2);
                Assert.False(File.Exists(Path.Combine(rig.Folder, "door_PHOTO_20240102030400.jpg")));

                // A listed photo removed from storage meanwhile is not saved, and the app goes on.
                // The click runs under xunit's context, which fails the test on an error the
                // handler raises, as such an error ends the app on a phone.
                int alerts = Phone.Alerts.Count;
                File.Delete(Path.Combine(rig.Folder, "door_PHOTO_20250102030400.jpg"));
                SynchronizationContext forms = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(xunit);
                Click(page, "Save", screen => true);
                SynchronizationContext.SetSynchronizationContext(forms);
                // Another camera shows its own state and photos; the first one keeps its own.
                Click(page, "yard", screen => screen.Contains("[Start]") && screen.Count(line => line.StartsWith("[Save")) == 1);
                Assert.Contains("02/01/2025 03:04", Screen(page));
                Assert.Equal(alerts, Phone.Alerts.Count);
                Assert.False(File.Exists(Path.Combine(saved, "door_PHOTO_20250102030400.jpg")));
                Click(page, "door", screen => screen.Contains("[Stop]") && screen.Count(line => line.StartsWith("[Save")) == 1);

                Click(page, "Stop", screen => screen.Contains("[Start]"));
                Assert.False(Rig.Views(watcher)[0].Live);
                Click(page, "End Alarm", screen => screen.SequenceEqual(new[] { "[Connect]" }));
                Assert.Equal(CameraMode.Surveillance, watcher.Mode);
            }
        }

        [Fact]
        public void TheStorageHasNoAnswerUntilOneIsWrittenAndListsByPrefix()
        {
            using (var rig = new Rig())
            {
                Phone.Start(Dropbox(rig), "TW", rig.Root, "token");
                var storage = new DropBoxStorage();
                Assert.Null(storage.GetResponse("c1").Result);
                foreach (string name in new[] { "door_PHOTO_1.jpg", "door2_PHOTO_1.jpg", "door_FRAME_c1.jpg", "RSP_c1.json" })
                    File.WriteAllText(Path.Combine(rig.Folder, name), "[]");
                Assert.Equal(new[] { "door_PHOTO_1.jpg" }, storage.ListFiles("door_PHOTO_").Result);
                Assert.Empty(storage.GetResponse("c1").Result);
                Assert.False(storage.ExistsFile("RSP_c1.json").Result);
            }
        }
    }
}
