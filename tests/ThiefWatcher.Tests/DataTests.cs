/*
 * Checks that a CameraInfo list and a ControlCommand written with ToJSON come back field for field
 * through FromJSON. These JSON files are how the Watcher and its clients talk to each other.
 */
using System.Collections.Generic;
using System.IO;
using WatcherCommons.Data;
using Xunit;

namespace ThiefWatcher.Tests
{
    public class DataTests
    {
        [Fact]
        public void CameraInfoAndControlCommandSurviveTheFileBetweenTheSides()
        {
            var written = new MemoryStream();
            CameraInfo.ToJSON(written, new List<CameraInfo> { new CameraInfo { ID = "door", Active = true, Photo = true, Width = 640, Height = 480, ClientID = "c1" } });
            // Reading from a new stream over ToArray means the written stream never has to be
            // rewound, since its position sits at its end.
            CameraInfo read = CameraInfo.FromJSON(new MemoryStream(written.ToArray()))[0];
            Assert.Equal(("door", true, true, 640, 480, "c1"), (read.ID, read.Active, read.Photo, read.Width, read.Height, read.ClientID));

            written = new MemoryStream();
            ControlCommand.ToJSON(written, new ControlCommand { Command = ControlCommand.cmdStopAlarm, ClientID = "c1" });
            ControlCommand command = ControlCommand.FromJSON(new MemoryStream(written.ToArray()));
            Assert.Equal((ControlCommand.cmdStopAlarm, "c1"), (command.Command, command.ClientID));
        }
    }
}
