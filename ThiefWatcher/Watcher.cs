/*
 * Builds the main window from the configuration file: the protocol lists and saved parameters fill
 * the control panel, and each configured camera is created from its protocol and connection string
 * and shown as a CameraView. Protocols are named entries in a configuration section that map to
 * type names, and CreateProtocol turns a name into a new instance by reflection; trigger, alarm,
 * storage and camera objects all come through it. Reads and saves of cameras and parameters go
 * through the single opened _config, while the static Protocols property reads the section through
 * ConfigurationManager. SetMode records the mode and enables the buttons that fit it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ThiefWatcher.Configuration;
using ThiefWatcher.Properties;
using WatcherCommons.Interfaces;

namespace ThiefWatcher
{
    /// <summary>
    /// The main window: the cameras, the control panel, the modes and the client app's remote side.
    /// </summary>
    public partial class Watcher : Form
    {
        /// <summary>
        /// Opened once and reused; SaveCamera replaces it with a freshly opened copy after writing
        /// the file another way.
        /// </summary>
        System.Configuration.Configuration _config =
            ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        /// <summary>
        /// Shown cameras in display order; Alarm, ServeClients and the duplicate-ID check all walk
        /// this list.
        /// </summary>
        readonly List<CameraView> _views = new List<CameraView>();
        /// <summary>
        /// Client IDs registered by cmdGetCameraList, each at most once; emptied by StopTrigger.
        /// </summary>
        readonly List<string> _clients = new List<string>();
        /// <summary>
        /// Set while a trigger is armed and cleared by StopTrigger.
        /// </summary>
        ITrigger _trigger = null;
        /// <summary>
        /// Set on arming or alarm; StopTrigger leaves it set, but ServeClients does nothing in
        /// Configuration.
        /// </summary>
        IStorage _storage = null;

        public Watcher()
        {
            InitializeComponent();

            FillProtocols(cbTrigger, Resources.STR_TRIGGERCLASS, Resources.PARAM_TRIGGERP);
            FillProtocols(cbAlarm, Resources.STR_ALARMCLASS, Resources.PARAM_ALARMP);
            FillProtocols(cbStorage, Resources.STR_STORAGECLASS, Resources.PARAM_STPROTOCOL);
            tbTriggerCon.Text = Parameter(Resources.PARAM_TRIGGERCON);
            tbAlarmCon.Text = Parameter(Resources.PARAM_ALARMCON);
            tbMessage.Text = Parameter(Resources.PARAM_ALARMMSG);
            tbStorageCon.Text = Parameter(Resources.PARAM_STCONNECTION);
            tbContainer.Text = Parameter(Resources.PARAM_CONTPATH);
            tbPhotos.Text = Parameter(Resources.PARAM_NPHOTOS);
            tbSeconds.Text = Parameter(Resources.PARAM_PHOTOFREQ);
            LoadDate(dtStart, Resources.PARAM_STARTDT);
            LoadDate(dtEnd, Resources.PARAM_ENDDT);

            // Each camera entry's ConnectionString holds the name of an entry in
            // connectionStrings, not the string itself; AddCamera uses the camera ID as that name.
            foreach (CameraData data in Cameras.Cameras)
            {
                var camera = (ICamera)CreateProtocol(data.Protocol);
                camera.ConnectionString = _config.ConnectionStrings.ConnectionStrings[data.ConnectionString].ConnectionString;
                ShowCamera(data.ID, camera);
            }
            // Configuration enables arm, test and manual alarm, and ServeClients stays idle.
            SetMode(CameraMode.Configuration);
        }

        internal CameraMode Mode { get; private set; }

        CamerasSection Cameras
        {
            // Read from _config on each access, so after SaveCamera reopens _config this reflects
            // the file as written.
            get { return (CamerasSection)_config.GetSection(Resources.STR_CAMSECTION); }
        }

        static ProtocolCollection Protocols
        {
            // Read through ConfigurationManager rather than _config; AddProtocols adds to both so
            // new protocols can be used without a restart.
            get { return ((ProtocolsSection)ConfigurationManager.GetSection(Resources.STR_PROTOCOLSECTION)).Protocols; }
        }

        /// <summary>
        /// A new object of the protocol saved under this name, or null when there is none.
        /// </summary>
        static object CreateProtocol(string name)
        {
            // A null name is looked up as the empty name. With throwOnError true, a saved type
            // that cannot be resolved throws instead of giving null.
            ProtocolData data = Protocols.GetByName(name ?? "");
            return data == null ? null : Activator.CreateInstance(Type.GetType(data.ProtocolType, true));
        }

        string Parameter(string name)
        {
            // Null when the key is absent; the parsing callers treat that as unset.
            KeyValueConfigurationElement setting = _config.AppSettings.Settings[name];
            return setting == null ? null : setting.Value;
        }

        /// <summary>
        /// Every section in full, because Mono writes a section that was read but not changed as an empty one.
        /// </summary>
        void SaveConfiguration()
        {
            _config.Save(ConfigurationSaveMode.Full, true);
        }

        /// <summary>
        /// Each protocol of the class is created once to be listed, so the ComboBox shows the
        /// objects themselves and SaveParameters reads the protocol from the selected object's
        /// type.
        /// </summary>
        void FillProtocols(ComboBox box, string cls, string parameter)
        {
            ProtocolData saved = Protocols.GetByName(Parameter(parameter) ?? "");
            foreach (ProtocolData data in Protocols.GetProtocols(cls))
            {
                object protocol = CreateProtocol(data.Name);
                box.Items.Add(protocol);
                // Type.GetType without throwOnError gives null for an unresolvable type, which
                // simply matches nothing.
                if (saved != null && Type.GetType(saved.ProtocolType) == protocol.GetType())
                    box.SelectedItem = protocol;
            }
        }

        void LoadDate(DateTimePicker picker, string parameter)
        {
            DateTime date;
            // An unchecked picker means no bound, the counterpart of DateText saving an unchecked
            // picker as an empty string.
            picker.Checked = DateTime.TryParseExact(Parameter(parameter), UIResources.FMT_DATE,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            if (picker.Checked)
                picker.Value = date;
        }

        #region Cameras

        /// <summary>
        /// Adds a camera to the configuration and shows it; gives the error message, or null.
        /// </summary>
        internal string AddCamera(string id, string protocol, string url, string user, string password)
        {
            if (string.IsNullOrEmpty(id))
                return UIResources.ERR_NOID;
            // Duplicates are checked against the shown views, which match the configured cameras
            // after startup.
            if (_views.Any(v => v.ID == id))
                return UIResources.ERR_DUPLICATEPID;

            // If the protocol name resolves to nothing, the cast gives null and the next line
            // throws before anything is saved.
            var camera = (ICamera)CreateProtocol(protocol);
            // With url cam, user u and password p the string is url=cam;user=u;password=p.
            camera.ConnectionString = "url=" + url + ";user=" + user + ";password=" + password;
            // The camera entry points at a connection string stored under the camera's own ID.
            Cameras.Cameras.Add(new CameraData { ID = id, Protocol = protocol, ConnectionString = id });
            ConfigurationHelper.SaveConnectionString(id, camera.ConnectionString, _config);
            // The camera entry and its connection string are written together before the view
            // appears.
            SaveConfiguration();
            ShowCamera(id, camera);
            return null;
        }

        void ShowCamera(string id, ICamera camera)
        {
            var view = new CameraView(this, id, camera);
            _views.Add(view);
            flpCameras.Controls.Add(view);
        }

        internal void SaveCamera(CameraView view)
        {
            // Written through a different overload than AddCamera's, so _config is reopened to
            // pick up the change.
            ConfigurationHelper.SaveConnectionString(view.ID, view.Camera.ConnectionString, true);
            _config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        internal void RemoveCamera(CameraView view)
        {
            CameraCollection cameras = Cameras.Cameras;
            for (int i = 0; i < cameras.Count; i++)
            {
                if (cameras[i].ID == view.ID)
                {
                    // The connection string is looked up by the name saved in the camera entry and
                    // overwritten with an empty value before the entry is removed.
                    ConfigurationHelper.SaveConnectionString(cameras[i].ConnectionString, "", _config);
                    cameras.RemoveAt(i);
                    break;
                }
            }
            SaveConfiguration();
            _views.Remove(view);
            flpCameras.Controls.Remove(view);
            // The view is disposed only after leaving both _views and the panel.
            view.Dispose();
        }

        #endregion

        #region Protocols

        /// <summary>
        /// Registers each protocol of the assembly that has no entry yet; an assembly from elsewhere is copied
        /// into the program's folder first, so that its types resolve on every start.
        /// </summary>
        internal void AddProtocols(string file)
        {
            // A file already in the program folder under the same name is not overwritten, and the
            // types are always loaded from that local copy.
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(file));
            if (!File.Exists(local))
                File.Copy(file, local);
            // Each tuple pairs an interface with its class tag and the ComboBox to refresh;
            // cameras have no box, since the New Camera dialog lists them when opened.
            var classes = new[]
            {
                Tuple.Create(typeof(ITrigger), Resources.STR_TRIGGERCLASS, cbTrigger),
                Tuple.Create(typeof(IAlarmChannel), Resources.STR_ALARMCLASS, cbAlarm),
                Tuple.Create(typeof(ICamera), Resources.STR_CAMERACLASS, (ComboBox)null),
                Tuple.Create(typeof(IStorage), Resources.STR_STORAGECLASS, cbStorage)
            };
            ProtocolCollection saved = ((ProtocolsSection)_config.GetSection(Resources.STR_PROTOCOLSECTION)).Protocols;
            // Remembered so the file is saved only when something was added.
            int count = saved.Count;
            foreach (Type type in Assembly.Load(AssemblyName.GetAssemblyName(local)).GetExportedTypes())
            {
                // Names are the objects' ToString; a name already in the running list is skipped,
                // which also skips a second class of the same type when its ToString is the same.
                foreach (var cls in classes.Where(c => c.Item1.IsAssignableFrom(type) && !type.IsAbstract))
                {
                    object protocol = Activator.CreateInstance(type);
                    if (Protocols.GetByName(protocol.ToString()) != null)
                        continue;
                    // Into the running program's list as well as into the file.
                    foreach (ProtocolCollection protocols in new[] { Protocols, saved })
                    {
                        protocols.Add(new ProtocolData
                        {
                            Name = protocol.ToString(),
                            Class = cls.Item2,
                            ProtocolType = type.FullName + ", " + type.Assembly.GetName().Name
                        });
                    }
                    // Camera protocols have no box, so the null-conditional skips them.
                    cls.Item3?.Items.Add(protocol);
                }
            }
            if (saved.Count > count)
                SaveConfiguration();
        }

        #endregion

        #region Control panel

        /// <summary>
        /// Saves every parameter of the control panel; gives the error message, or null.
        /// </summary>
        internal string SaveParameters()
        {
            int number;
            // Both counts only have to parse as integers; the text itself is what gets saved, so
            // leading spaces or a sign are kept as typed.
            if (!int.TryParse(tbPhotos.Text, out number) || !int.TryParse(tbSeconds.Text, out number))
                return UIResources.ERR_BADNUMBER;

            AppSettingsSection settings = _config.AppSettings;
            // Each protocol is saved by the name ConfigurationHelper gives the selected object's
            // type, or an empty string when nothing is selected.
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_TRIGGERP, ProtocolName(cbTrigger));
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_TRIGGERCON, tbTriggerCon.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_ALARMP, ProtocolName(cbAlarm));
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_ALARMCON, tbAlarmCon.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_ALARMMSG, tbMessage.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_STPROTOCOL, ProtocolName(cbStorage));
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_STCONNECTION, tbStorageCon.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_CONTPATH, tbContainer.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_NPHOTOS, tbPhotos.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_PHOTOFREQ, tbSeconds.Text);
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_STARTDT, DateText(dtStart));
            ConfigurationHelper.SaveParameter(settings, Resources.PARAM_ENDDT, DateText(dtEnd));
            // All parameters are staged in _config first and written in one save.
            SaveConfiguration();
            return null;
        }

        static string ProtocolName(ComboBox box)
        {
            return box.SelectedItem == null ? "" : ConfigurationHelper.GetProtocol(box.SelectedItem.GetType());
        }

        static string DateText(DateTimePicker picker)
        {
            return picker.Checked ? picker.Value.ToString(UIResources.FMT_DATE, CultureInfo.InvariantCulture) : "";
        }

        /// <summary>
        /// Configuration enables start, test and alarm; Surveillance enables stop and alarm; Active
        /// enables stop only; Simulacrum enables end test only. Any mode not tested falls to the
        /// Active label.
        /// </summary>
        void SetMode(CameraMode mode)
        {
            Mode = mode;
            lbMode.Text = mode == CameraMode.Configuration ? UIResources.CM_CONFIG :
                mode == CameraMode.Surveillance ? UIResources.CM_SURV :
                mode == CameraMode.Simulacrum ? UIResources.CM_SIMULACRUM : UIResources.CM_ACTIVE;
            btnStart.Enabled = btnTest.Enabled = mode == CameraMode.Configuration;
            btnStop.Enabled = mode == CameraMode.Surveillance || mode == CameraMode.Active;
            btnEndTest.Enabled = mode == CameraMode.Simulacrum;
            btnAlarm.Enabled = mode == CameraMode.Configuration || mode == CameraMode.Surveillance;
        }

        #endregion

        /// <summary>
        /// Null means success, so callers can pass any result straight in.
        /// </summary>
        static void ShowError(string error)
        {
            if (error != null)
                MessageBox.Show(error, UIResources.CAP_WARNING);
        }

        private void optNew_Click(object sender, EventArgs e)
        {
            // The dialog gets the camera protocols current at opening, including any added by
            // AddProtocols.
            using (var dialog = new NewCamera(this, Protocols.GetProtocols(Resources.STR_CAMERACLASS)))
                dialog.ShowDialog(this);
        }

        private void optProtocols_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = UIResources.FIL_PROTOCOLS })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    AddProtocols(dialog.FileName);
            }
        }

        private void optExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            string error = SaveParameters();
            ShowError(error);
            if (error == null)
                MessageBox.Show(UIResources.MSG_CTLCFGSAVED);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            ShowError(StartTrigger(CameraMode.Surveillance));
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            ShowError(StartTrigger(CameraMode.Simulacrum));
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            StopTrigger();
        }

        private void btnEndTest_Click(object sender, EventArgs e)
        {
            StopTrigger();
        }

        private void btnAlarm_Click(object sender, EventArgs e)
        {
            ShowError(Alarm());
        }

        /// <summary>
        /// A failing poll is dropped and the next tick tries again.
        /// </summary>
        private void tmClients_Tick(object sender, EventArgs e)
        {
            try
            {
                ServeClients();
            }
            catch
            {
            }
        }

        private void Watcher_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing disarms the trigger and returns to Configuration, which also stops client
            // serving.
            StopTrigger();
        }
    }
}
