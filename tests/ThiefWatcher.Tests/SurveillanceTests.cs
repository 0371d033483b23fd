/*
 * Exercises a whole Watcher run: a trigger fire read from a serial port, the alarm channel, photos
 * saved to folder storage, and the JSON command and request files that clients drop into the
 * storage folder. The serial side comes from a python script given two paths, one opened by
 * ArduinoTrigger and one by the modem alarm. Writing a line to the script's stdin fires the
 * trigger, and whatever the modem receives appears in the Rig's collected output. Photos are
 * counted as door_PHOTO_*.jpg files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ArduinoSimpleTriggerProtocol;
using ThiefWatcher.Properties;
using WatcherCommons.Data;
using Xunit;

namespace ThiefWatcher.Tests
{
    public class SurveillanceTests
    {
        /// <summary>
        /// Fixed temp paths shared by every test that runs the devices script.
        /// </summary>
        static string Arduino => Path.Combine(Path.GetTempPath(), "tw-test-arduino");
        static string Modem => Path.Combine(Path.GetTempPath(), "tw-test-modem");

        static int Photos(Rig rig)
        {
            // Returns zero while the folder does not yet exist, so it can be polled before the
            // first photo is saved.
            return Directory.Exists(rig.Folder) ? Directory.GetFiles(rig.Folder, "door_PHOTO_*.jpg").Length : 0;
        }

        [Fact]
        public void StartThenAFireDialsEveryNumberTakesThePhotosAndStopEndsTheTrigger()
        {
            using (var rig = new Rig())
            {
                var devices = rig.Run("serial/devices.py", Arduino, Modem);
                Watcher watcher = rig.Watcher();
                watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret");
                Rig.SetParameters(watcher, "Arduino simple trigger", "port=" + Arduino, "AT modem",
                    "port=" + Modem + ";initdelay=100;ringduration=100;number=111,222", "Folder storage", rig.Root, "2", "1");
                Assert.Null(watcher.StartTrigger(CameraMode.Surveillance));
                Assert.Equal(CameraMode.Surveillance, watcher.Mode);

                // An empty line on the script's stdin fires the trigger.
                devices.StandardInput.WriteLine();
                Rig.WaitFor(() => rig.Printed("modem: ATD222;") && Photos(rig) == 2, 30);
                // A fire in Surveillance mode moves the Watcher to Active.
                Assert.Equal(CameraMode.Active, watcher.Mode);
                Assert.True(rig.Printed("modem: ATD111;") && rig.Printed("modem: ATH"));

                // The private fields are read before StopTrigger, so the next assert can show the
                // trigger thread has ended by the time StopTrigger returns.
                object trigger = typeof(Watcher).GetField("_trigger", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(watcher);
                var thread = (Thread)typeof(ArduinoTrigger).GetField("_thTrigger", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trigger);
                watcher.StopTrigger();
                Assert.False(thread.IsAlive);
                Assert.Equal(CameraMode.Configuration, watcher.Mode);
            }
        }

        [Fact]
        public void TestThenAFireIsOnlyShown()
        {
            using (var rig = new Rig())
            {
                var devices = rig.Run("serial/devices.py", Arduino, Modem);
                Watcher watcher = rig.Watcher();
                watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret");
                Rig.SetParameters(watcher, "Arduino simple trigger", "port=" + Arduino, "", "", "Folder storage", rig.Root, "1", "1");
                // No alarm protocol is chosen, and the Simulacrum mode still starts without one.
                Assert.Null(watcher.StartTrigger(CameraMode.Simulacrum));

                devices.StandardInput.WriteLine();
                Label mode = Rig.Find<Label>(watcher, "lbMode");
                // In this mode a fire only changes the mode label, which still begins with the
                // Simulacrum text, and no photo is taken.
                Rig.WaitFor(() => mode.Text != UIResources.CM_SIMULACRUM);
                Assert.StartsWith(UIResources.CM_SIMULACRUM, mode.Text);
                Assert.Equal(CameraMode.Simulacrum, watcher.Mode);
                Assert.Equal(0, Photos(rig));
                watcher.StopTrigger();
            }
        }

        [Fact]
        public void TheAlarmWithoutATriggerMessagesEveryAddressAndTakesThePhotos()
        {
            using (var rig = new Rig())
            {
                TextWriter console = Console.Out;
                var output = new StringWriter();
                // Synchronized, because alarm output may be written while WaitFor reads the text
                // on the test thread.
                Console.SetOut(TextWriter.Synchronized(output));
                try
                {
                    Watcher watcher = rig.Watcher();
                    watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret");
                    Rig.SetParameters(watcher, "", "", "Lync", "sip:ann@home.org;sip:bob@home.org", "Folder storage", rig.Root, "1", "1");
                    // Alarm needs no trigger: it returns null and switches to Active at once, and
                    // the messages and photo follow later, hence the wait.
                    Assert.Null(watcher.Alarm());
                    Assert.Equal(CameraMode.Active, watcher.Mode);
                    Rig.WaitFor(() => Photos(rig) == 1 && output.ToString().Contains("sip:bob@home.org: Intruder"));
                    Assert.Contains("sip:ann@home.org: Intruder", output.ToString());
                }
                finally
                {
                    Console.SetOut(console);
                }
            }
        }

        [Fact]
        public void ATriggerWhosePortCannotBeOpenedWaitsBetweenTries()
        {
            // The port path does not exist, so every open attempt fails.
            var trigger = new ArduinoTrigger { ConnectionString = "port=" + Path.Combine(Path.GetTempPath(), "tw-test-missing") };
            trigger.Initialize();
            trigger.OnTriggerFired += (sender, e) => { };
            // CPU time used over three seconds is the measure: a retry loop with no pause would
            // burn close to a full core, far past the 1.5 second limit.
            TimeSpan before = Process.GetCurrentProcess().TotalProcessorTime;
            trigger.Start();
            Thread.Sleep(3000);
            TimeSpan used = Process.GetCurrentProcess().TotalProcessorTime - before;
            trigger.Stop();
            Assert.True(used < TimeSpan.FromSeconds(1.5), used.ToString());
        }

        [Fact]
        public void EachModeNeedsItsProtocols()
        {
            using (var rig = new Rig())
            {
                // Mono's SerialPort closes descriptor 0 after failed opens, so the trigger gets a real port.
                rig.Run("serial/devices.py", Arduino, Modem);
                Watcher watcher = rig.Watcher();
                Rig.SetParameters(watcher);
                Assert.Equal(UIResources.ERR_NOTALLPROTOCOLS, watcher.StartTrigger(CameraMode.Simulacrum));
                Assert.Equal(UIResources.ERR_NOTALLPROTOCOLS, watcher.Alarm());
                // With a trigger and an alarm but no storage, Simulacrum can start, but
                // Surveillance and Alarm are refused.
                Rig.SetParameters(watcher, "Arduino simple trigger", "port=" + Arduino, "Lync", "sip:ann@home.org");
                Assert.Equal(UIResources.ERR_NOTALLPROTOCOLS, watcher.StartTrigger(CameraMode.Surveillance));
                Assert.Equal(UIResources.ERR_NOTALLPROTOCOLS, watcher.Alarm());
                Assert.Null(watcher.StartTrigger(CameraMode.Simulacrum));
                watcher.StopTrigger();
            }
        }

        [Fact]
        public void AFireCountsOnlyInsideTheDates()
        {
            using (var rig = new Rig())
            {
                Watcher watcher = rig.Watcher();
                DateTime now = DateTime.Now;
                // Each call sets both pickers, so a bound left out is unchecked; with neither
                // bound set, every time counts.
                Rig.SetParameters(watcher, start: now.AddHours(1));
                Assert.False(watcher.InDates(now));
                Rig.SetParameters(watcher, start: now.AddHours(-1), end: now.AddHours(1));
                Assert.True(watcher.InDates(now));
                Rig.SetParameters(watcher, end: now.AddHours(-1));
                Assert.False(watcher.InDates(now));
                Rig.SetParameters(watcher);
                Assert.True(watcher.InDates(now));
            }
        }

        static List<CameraInfo> Answer(Rig rig, string client)
        {
            // Reads RSP_<client>.json and deletes it, so the next call sees only a fresh answer.
            string file = Path.Combine(rig.Folder, "RSP_" + client + ".json");
            List<CameraInfo> answer = CameraInfo.FromJSON(new MemoryStream(File.ReadAllBytes(file)));
            File.Delete(file);
            return answer;
        }

        [Fact]
        public void CommandsAndRequestsWrittenByHandAreAnswered()
        {
            using (var rig = new Rig())
            {
                Watcher watcher = rig.Watcher();
                watcher.AddCamera("door", "NetWave", rig.CameraUrl, "admin", "secret");
                Rig.SetParameters(watcher, "", "", "Lync", "sip:ann@home.org", "Folder storage", rig.Root);
                // Alarm leaves the Watcher in Active mode, which the last command below changes to
                // Surveillance.
                watcher.Alarm();

                // Files are written by hand in the shape FromJSON reads; ServeClients handles them
                // before it returns, writes the answer to RSP_c1.json and deletes the command
                // file.
                File.WriteAllText(Path.Combine(rig.Folder, "CMD_c1.json"), "{\"Command\":1,\"ClientID\":\"c1\"}");
                watcher.ServeClients();
                CameraInfo door = Answer(rig, "c1")[0];
                Assert.Equal(("door", false, 640, 480), (door.ID, door.Active, door.Width, door.Height));
                Assert.False(File.Exists(Path.Combine(rig.Folder, "CMD_c1.json")));

                // Asking for the camera active with a photo starts its live view, saves one photo
                // and writes a frame file named after the client.
                File.WriteAllText(Path.Combine(rig.Folder, "REQ_c1.json"), "[{\"ID\":\"door\",\"Active\":true,\"Photo\":true,\"ClientID\":\"c1\"}]");
                watcher.ServeClients();
                Assert.True(Answer(rig, "c1")[0].Active);
                Assert.True(Rig.Views(watcher)[0].Live);
                Assert.Equal(1, Photos(rig));
                Assert.True(File.Exists(Path.Combine(rig.Folder, "door_FRAME_c1.jpg")));

                File.WriteAllText(Path.Combine(rig.Folder, "REQ_c1.json"), "[{\"ID\":\"door\",\"Active\":false,\"ClientID\":\"c1\"}]");
                watcher.ServeClients();
                Assert.False(Answer(rig, "c1")[0].Active);
                Assert.False(Rig.Views(watcher)[0].Live);

                File.WriteAllText(Path.Combine(rig.Folder, "CMD_c1.json"), "{\"Command\":2,\"ClientID\":\"c1\"}");
                watcher.ServeClients();
                Assert.Single(Answer(rig, "c1"));
                Assert.Equal(CameraMode.Surveillance, watcher.Mode);
            }
        }
    }
}
