/*
 * Runs the armed side of the window. StartTrigger builds the trigger from the saved parameters,
 * subscribes Fire to its event and sets the mode. Fire, moved onto the UI thread, stamps the mode
 * label in Simulacrum or calls Alarm in Surveillance, but only inside the configured dates. Alarm
 * sends the alarm on a background task and starts one photo loop per camera into the storage.
 * ServeClients, polled by the window's timer, swaps files with the client app through the same
 * _storage: CMD_ and REQ_ files come in, RSP_ and frame files go out, and _clients keeps the
 * registered client IDs between polls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ThiefWatcher.Properties;
using WatcherCommons.Data;
using WatcherCommons.Interfaces;

namespace ThiefWatcher
{
    public partial class Watcher
    {
        /// <summary>
        /// Null when the saved name has no registered protocol or the created object is not an
        /// IAlarmChannel; otherwise its connection string and message come from the saved
        /// parameters.
        /// </summary>
        IAlarmChannel CreateAlarm()
        {
            var alarm = CreateProtocol(Parameter(Resources.PARAM_ALARMP)) as IAlarmChannel;
            if (alarm != null)
            {
                alarm.ConnectionString = Parameter(Resources.PARAM_ALARMCON);
                alarm.MessageText = Parameter(Resources.PARAM_ALARMMSG);
            }
            return alarm;
        }

        /// <summary>
        /// Same as CreateAlarm for the storage: null when the protocol is missing or of another
        /// kind, otherwise connection string and container path are loaded.
        /// </summary>
        IStorage CreateStorage()
        {
            var storage = CreateProtocol(Parameter(Resources.PARAM_STPROTOCOL)) as IStorage;
            if (storage != null)
            {
                storage.ConnectionString = Parameter(Resources.PARAM_STCONNECTION);
                storage.ContainerPath = Parameter(Resources.PARAM_CONTPATH);
            }
            return storage;
        }

        /// <summary>
        /// Arms the trigger for Surveillance (which also needs the alarm and the storage) or for
        /// Simulacrum; gives the error message, or null.
        /// </summary>
        internal string StartTrigger(CameraMode mode)
        {
            var trigger = CreateProtocol(Parameter(Resources.PARAM_TRIGGERP)) as ITrigger;
            // In Simulacrum a missing storage is allowed, so _storage can become null, which
            // ServeClients treats as nothing to serve.
            IStorage storage = CreateStorage();
            // The alarm built here is only checked for existence; Alarm builds a fresh one each
            // time it fires.
            if (trigger == null || (mode == CameraMode.Surveillance && (CreateAlarm() == null || storage == null)))
                return UIResources.ERR_NOTALLPROTOCOLS;

            trigger.ConnectionString = Parameter(Resources.PARAM_TRIGGERCON);
            trigger.Initialize();
            trigger.OnTriggerFired += Trigger_OnTriggerFired;
            trigger.Start();
            // The fields and mode change only after Initialize and Start return, so if either
            // throws the earlier state stays as it was.
            _trigger = trigger;
            _storage = storage;
            SetMode(mode);
            return null;
        }

        /// <summary>
        /// Back to Configuration: the trigger is stopped and the clients are forgotten.
        /// </summary>
        internal void StopTrigger()
        {
            if (_trigger != null)
                _trigger.Stop();
            _trigger = null;
            _clients.Clear();
            SetMode(CameraMode.Configuration);
        }

        void Trigger_OnTriggerFired(object sender, EventArgs e)
        {
            // BeginInvoke queues Fire on the window's UI thread, where it can touch lbMode and the
            // mode.
            BeginInvoke(new Action(Fire));
        }

        internal void Fire()
        {
            if (!InDates(DateTime.Now))
                return;
            // Configuration and Active do nothing here, so another firing during an alarm does not
            // start a second one.
            if (Mode == CameraMode.Simulacrum)
                lbMode.Text = UIResources.CM_SIMULACRUM + " " + DateTime.Now.ToString("T");
            else if (Mode == CameraMode.Surveillance)
                Alarm();
        }

        /// <summary>
        /// Whether the date is inside the start and end dates, where they are set.
        /// </summary>
        internal bool InDates(DateTime now)
        {
            // A bound that is missing or does not parse with FMT_DATE is ignored, so with neither
            // set every date passes; the comparisons are strict, so a time equal to a bound is
            // inside.
            DateTime date;
            if (DateTime.TryParseExact(Parameter(Resources.PARAM_STARTDT), UIResources.FMT_DATE,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && now < date)
                return false;
            return !(DateTime.TryParseExact(Parameter(Resources.PARAM_ENDDT), UIResources.FMT_DATE,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && now > date);
        }

        /// <summary>
        /// Active: the alarm is sent and every camera takes its photos into storage; gives the
        /// error message, or null.
        /// </summary>
        internal string Alarm()
        {
            // Fresh protocol objects on each alarm, so parameters saved after arming take effect.
            IAlarmChannel alarm = CreateAlarm();
            IStorage storage = CreateStorage();
            if (alarm == null || storage == null)
                return UIResources.ERR_NOTALLPROTOCOLS;

            // Replaced so ServeClients answers through the storage that the photos go into.
            _storage = storage;
            SetMode(CameraMode.Active);
            // Runs off the UI thread so a slow channel does not hold up the window or the photos.
            Task.Run(() =>
            {
                alarm.Initialice();
                alarm.SendAlarm();
            });
            int count, seconds;
            // A missing or non-numeric value leaves 0: zero photos takes none, zero seconds takes
            // them back to back. With 3 and 5, each camera shoots at about 0, 5 and 10 seconds.
            int.TryParse(Parameter(Resources.PARAM_NPHOTOS), out count);
            int.TryParse(Parameter(Resources.PARAM_PHOTOFREQ), out seconds);
            foreach (CameraView view in _views)
            {
                ICamera camera = view.Camera;
                string id = view.ID;
                Task.Run(() =>
                {
                    for (int i = 0; i < count; i++)
                    {
                        // The first photo is immediate; the pause is only between photos.
                        if (i > 0)
                            Thread.Sleep(seconds * 1000);
                        TakePhoto(storage, id, camera);
                    }
                });
            }
            return null;
        }

        /// <summary>
        /// Any camera or storage failure is swallowed, so one failed shot ends neither the photo
        /// loop nor the poll; the name is the camera ID, _PHOTO_ and the 14-digit local time.
        /// </summary>
        static void TakePhoto(IStorage storage, string id, ICamera camera)
        {
            try
            {
                storage.WriteFile(id + "_PHOTO_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg", camera.GetFrame());
            }
            catch
            {
            }
        }

        /// <summary>
        /// One poll of the client app's files: commands, requests, then the frames of the live
        /// cameras for each connected client.
        /// </summary>
        internal void ServeClients()
        {
            // Before arming, or in Simulacrum without storage, there is nothing to poll.
            if (Mode == CameraMode.Configuration || _storage == null)
                return;

            // Each command file is read and then deleted before it is acted on, so it is handled
            // once. Every command, known or not, is answered with the full camera list.
            foreach (string file in _storage.ListFiles("CMD_"))
            {
                ControlCommand command = ControlCommand.FromJSON(new MemoryStream(_storage.ReadFile(file)));
                _storage.DeleteFile(file);
                if (command.Command == ControlCommand.cmdGetCameraList && !_clients.Contains(command.ClientID))
                    _clients.Add(command.ClientID);
                else if (command.Command == ControlCommand.cmdStopAlarm)
                {
                    // Only Active is lowered, so a stop command in Surveillance or Simulacrum
                    // leaves the mode alone; the client is unregistered either way.
                    if (Mode == CameraMode.Active)
                        SetMode(CameraMode.Surveillance);
                    _clients.Remove(command.ClientID);
                }
                Answer(command.ClientID, _views);
            }

            foreach (string file in _storage.ListFiles("REQ_"))
            {
                // A request sets each named camera live or not and can ask for a photo; unknown
                // IDs are skipped and left out of the answer.
                List<CameraInfo> request = CameraInfo.FromJSON(new MemoryStream(_storage.ReadFile(file)));
                _storage.DeleteFile(file);
                var answered = new List<CameraView>();
                foreach (CameraInfo info in request)
                {
                    CameraView view = _views.FirstOrDefault(v => v.ID == info.ID);
                    if (view == null)
                        continue;
                    view.Live = info.Active;
                    if (info.Photo)
                        TakePhoto(_storage, view.ID, view.Camera);
                    answered.Add(view);
                }
                // The answer is addressed by the first entry's ClientID; an empty request throws
                // here after its file was deleted, and tmClients_Tick swallows it.
                Answer(request[0].ClientID, answered);
            }

            // One frame file per live view and registered client; it is written only when no file
            // of that name exists, so a new frame waits until the earlier one is removed.
            foreach (CameraView view in _views.Where(v => v.Live && v.Frame != null))
            {
                foreach (string client in _clients)
                {
                    string name = view.ID + "_FRAME_" + client + ".jpg";
                    if (!_storage.ExistsFile(name))
                        _storage.WriteFile(name, view.Frame);
                }
            }
        }

        /// <summary>
        /// Each view becomes a CameraInfo with its ID, live flag, camera size and the client ID,
        /// written as JSON to RSP_ plus the client ID.
        /// </summary>
        void Answer(string clientId, List<CameraView> views)
        {
            List<CameraInfo> answer = views.Select(v => new CameraInfo
            {
                ID = v.ID,
                Active = v.Live,
                Width = v.Camera.Width,
                Height = v.Camera.Height,
                ClientID = clientId
            }).ToList();
            var data = new MemoryStream();
            CameraInfo.ToJSON(data, answer);
            _storage.WriteFile("RSP_" + clientId + ".json", data.ToArray());
        }
    }
}
