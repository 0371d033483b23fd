/*
 * Drives NetWaveCamera and its CameraConfiguration dialog against a CameraStandIn HTTP server.
 * Each test gets its own server on a free loopback port, because xUnit builds a new instance per
 * test and Dispose stops the server. Controls are reached by name, and private methods such as
 * OnScroll, OnFormClosing and DecodeResponse are called by reflection, so renaming any of them
 * breaks these tests.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NetWaveCameraStandIn;
using NetWaveProtocol;
using Xunit;

namespace ThiefWatcher.Tests
{
    public class NetWaveTests : IDisposable
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port; the listener is stopped at once so
        /// the caller can bind that port.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        readonly CameraStandIn _standIn;
        readonly string _url;

        public NetWaveTests()
        {
            int port = FreePort();
            _standIn = new CameraStandIn(port, "admin", "secret");
            _url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            _standIn.Stop();
        }

        /// <summary>
        /// Looks only at the dialog's direct children, unlike Rig.Find, which also searches nested
        /// controls.
        /// </summary>
        static T Find<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls[name];
        }

        [Fact]
        public void TheDialogLoadsAndChangesTheCameraAndItsFrameSize()
        {
            _standIn.Brightness = 200;
            _standIn.Resolution = 8;
            // The connection string asks for 32 but the camera reports 8, so the 320x240 checks
            // below show that ReloadSettings takes the camera's value over the string's.
            var camera = new NetWaveCamera { ConnectionString = "url=" + _url + ";user=admin;password=secret;resolution=32" };
            var dialog = (CameraConfiguration)camera.SetupManager;
            int sizeChanges = 0;
            dialog.OnFrameSizeChanged += (sender, e) => { Assert.Same(camera, sender); sizeChanges++; };

            dialog.ReloadSettings();
            Assert.Equal(200, Find<TrackBar>(dialog, "TBBrightness").Value);
            Assert.True(Find<RadioButton>(dialog, "rb320").Checked);
            Assert.True(sizeChanges > 0);
            Assert.Equal((320, 240), (camera.Width, camera.Height));
            using (var picture = Image.FromStream(new MemoryStream(camera.GetFrame())))
                Assert.Equal(new Size(320, 240), picture.Size);

            var brightness = Find<TrackBar>(dialog, "TBBrightness");
            brightness.Value = 40;
            // Setting Value does not raise Scroll, so OnScroll is called to make the dialog send
            // the brightness the way a user drag would.
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(brightness, new object[] { EventArgs.Empty });
            Find<CheckBox>(dialog, "CBFlip").Checked = true;
            Find<RadioButton>(dialog, "rb640").Checked = true;
            // All three changes have reached the camera by now, so each control sends its change
            // as it happens; CBFlip arrives as flip 2 and rb640 as resolution 32.
            Assert.Equal((40, 2, 32), (_standIn.Brightness, _standIn.Flip, _standIn.Resolution));
            Assert.Equal((640, 480), (camera.Width, camera.Height));
            Assert.Contains("resolution=32", camera.ConnectionString);
            Assert.Same(dialog, camera.SetupManager);
        }

        [Fact]
        public void AWrongPasswordLeavesTheValuesUnloaded()
        {
            _standIn.Brightness = 200;
            var camera = new NetWaveCamera { ConnectionString = "url=" + _url + ";user=admin;password=wrong" };
            var dialog = (CameraConfiguration)camera.SetupManager;
            bool sizeChanged = false;
            dialog.OnFrameSizeChanged += (sender, e) => sizeChanged = true;
            dialog.ReloadSettings();
            // With the wrong password nothing loads, so the trackbar keeps its initial zero, no
            // size event fires, and GetFrame throws the HTTP failure as a WebException.
            Assert.Equal(0, Find<TrackBar>(dialog, "TBBrightness").Value);
            Assert.False(sizeChanged);
            Assert.Throws<WebException>(() => camera.GetFrame());
        }

        [Fact]
        public void EachArrowStartsThenStopsItsDirection()
        {
            var camera = new NetWaveCamera { ConnectionString = "url=" + _url + ";user=admin;password=secret" };
            var dialog = (CameraConfiguration)camera.SetupManager;
            // PerformClick does nothing on a control that cannot be selected, so the dialog has to
            // be shown first.
            dialog.Show();
            // Two clicks on one arrow must start and then stop motion; only the sign of the change
            // is compared, e.g. BLeft moving from (5,5) to (2,5) gives (-1,0).
            foreach (var (button, dx, dy) in new[] { ("BUp", 0, -1), ("BDown", 0, 1), ("BLeft", -1, 0), ("BRight", 1, 0) })
            {
                Point start = _standIn.Position;
                Find<Button>(dialog, button).PerformClick();
                Thread.Sleep(400);
                Find<Button>(dialog, button).PerformClick();
                Point moved = _standIn.Position;
                Assert.Equal((Math.Sign(moved.X - start.X), Math.Sign(moved.Y - start.Y)), (dx, dy));
                // A further pause with no position change shows that the second click really
                // stopped the movement.
                Thread.Sleep(200);
                Assert.Equal(moved, _standIn.Position);
            }
            dialog.Close();
            // A user close is expected to leave the dialog undisposed, while the application-exit
            // close below must not be cancelled.
            Assert.False(dialog.IsDisposed);

            // An application exit or a shutdown is not held up by the dialog.
            var exit = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
            typeof(Form).GetMethod("OnFormClosing", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { exit });
            Assert.False(exit.Cancel);
        }

        [Fact]
        public void ResolutionCodesGiveTheFrameSize()
        {
            var camera = new NetWaveCamera();
            camera.SetResolution(8);
            Assert.Equal((320, 240), (camera.Width, camera.Height));
            camera.SetResolution(16);
            Assert.Equal((320, 240), (camera.Width, camera.Height));
            camera.SetResolution(32);
            Assert.Equal((640, 480), (camera.Width, camera.Height));
        }

        [Fact]
        public void DecodeResponseReadsVarLines()
        {
            MethodInfo decode = typeof(CameraConfiguration).GetMethod("DecodeResponse", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var dialog = new CameraConfiguration())
            {
                // Each "var name=value;" line becomes one entry keyed by name, without the
                // semicolon.
                var values = (StringDictionary)decode.Invoke(dialog, new object[] { "var brightness=128;\nvar flip=2;" });
                Assert.Equal(("128", "2"), (values["brightness"], values["flip"]));
                // Input in another form is not skipped; the IndexOutOfRangeException thrown inside
                // comes back wrapped in TargetInvocationException because the call goes through
                // reflection.
                var error = Assert.Throws<TargetInvocationException>(() => decode.Invoke(dialog, new object[] { "garbage" }));
                Assert.IsType<IndexOutOfRangeException>(error.InnerException);
            }
        }
    }
}
