using ThiefWatcher.Properties;

namespace ThiefWatcher
{
    partial class Watcher
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menu;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem optNew;
        private System.Windows.Forms.ToolStripMenuItem optProtocols;
        private System.Windows.Forms.ToolStripMenuItem optExit;
        private System.Windows.Forms.FlowLayoutPanel flpCameras;
        private System.Windows.Forms.Timer tmClients;
        private System.Windows.Forms.GroupBox gbPanel;
        private System.Windows.Forms.GroupBox gbParameters;
        private System.Windows.Forms.GroupBox gbComm;
        private System.Windows.Forms.Label lbTrigger;
        private System.Windows.Forms.ComboBox cbTrigger;
        private System.Windows.Forms.Label lbTriggerCon;
        private System.Windows.Forms.TextBox tbTriggerCon;
        private System.Windows.Forms.GroupBox gbNotifications;
        private System.Windows.Forms.Label lbAlarm;
        private System.Windows.Forms.ComboBox cbAlarm;
        private System.Windows.Forms.Label lbAlarmCon;
        private System.Windows.Forms.TextBox tbAlarmCon;
        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.TextBox tbMessage;
        private System.Windows.Forms.Label lbTake;
        private System.Windows.Forms.TextBox tbPhotos;
        private System.Windows.Forms.Label lbPhotos;
        private System.Windows.Forms.TextBox tbSeconds;
        private System.Windows.Forms.Label lbSecs;
        private System.Windows.Forms.GroupBox gbStorage;
        private System.Windows.Forms.Label lbStorage;
        private System.Windows.Forms.ComboBox cbStorage;
        private System.Windows.Forms.Label lbStorageCon;
        private System.Windows.Forms.TextBox tbStorageCon;
        private System.Windows.Forms.Label lbContainer;
        private System.Windows.Forms.TextBox tbContainer;
        private System.Windows.Forms.Label lbStart;
        private System.Windows.Forms.DateTimePicker dtStart;
        private System.Windows.Forms.Label lbEnd;
        private System.Windows.Forms.DateTimePicker dtEnd;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.GroupBox gbControls;
        private System.Windows.Forms.Label lbMode;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnAlarm;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnEndTest;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menu = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.optNew = new System.Windows.Forms.ToolStripMenuItem();
            this.optProtocols = new System.Windows.Forms.ToolStripMenuItem();
            this.optExit = new System.Windows.Forms.ToolStripMenuItem();
            this.flpCameras = new System.Windows.Forms.FlowLayoutPanel();
            this.tmClients = new System.Windows.Forms.Timer(this.components);
            this.gbPanel = new System.Windows.Forms.GroupBox();
            this.gbParameters = new System.Windows.Forms.GroupBox();
            this.gbComm = new System.Windows.Forms.GroupBox();
            this.lbTrigger = new System.Windows.Forms.Label();
            this.cbTrigger = new System.Windows.Forms.ComboBox();
            this.lbTriggerCon = new System.Windows.Forms.Label();
            this.tbTriggerCon = new System.Windows.Forms.TextBox();
            this.gbNotifications = new System.Windows.Forms.GroupBox();
            this.lbAlarm = new System.Windows.Forms.Label();
            this.cbAlarm = new System.Windows.Forms.ComboBox();
            this.lbAlarmCon = new System.Windows.Forms.Label();
            this.tbAlarmCon = new System.Windows.Forms.TextBox();
            this.lbMessage = new System.Windows.Forms.Label();
            this.tbMessage = new System.Windows.Forms.TextBox();
            this.lbTake = new System.Windows.Forms.Label();
            this.tbPhotos = new System.Windows.Forms.TextBox();
            this.lbPhotos = new System.Windows.Forms.Label();
            this.tbSeconds = new System.Windows.Forms.TextBox();
            this.lbSecs = new System.Windows.Forms.Label();
            this.gbStorage = new System.Windows.Forms.GroupBox();
            this.lbStorage = new System.Windows.Forms.Label();
            this.cbStorage = new System.Windows.Forms.ComboBox();
            this.lbStorageCon = new System.Windows.Forms.Label();
            this.tbStorageCon = new System.Windows.Forms.TextBox();
            this.lbContainer = new System.Windows.Forms.Label();
            this.tbContainer = new System.Windows.Forms.TextBox();
            this.lbStart = new System.Windows.Forms.Label();
            this.dtStart = new System.Windows.Forms.DateTimePicker();
            this.lbEnd = new System.Windows.Forms.Label();
            this.dtEnd = new System.Windows.Forms.DateTimePicker();
            this.btnSave = new System.Windows.Forms.Button();
            this.gbControls = new System.Windows.Forms.GroupBox();
            this.lbMode = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnAlarm = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnEndTest = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.mnuFile });
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.optNew, this.optProtocols, this.optExit });
            this.mnuFile.Text = UIResources.MNU_FILE;
            this.optNew.Text = UIResources.OPT_NEW;
            this.optNew.Click += new System.EventHandler(this.optNew_Click);
            this.optProtocols.Text = UIResources.OPT_PROTOCOLS;
            this.optProtocols.Click += new System.EventHandler(this.optProtocols_Click);
            this.optExit.Text = UIResources.OPT_EXIT;
            this.optExit.Click += new System.EventHandler(this.optExit_Click);
            // 
            // flpCameras
            // 
            this.flpCameras.AutoScroll = true;
            this.flpCameras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpCameras.Name = "flpCameras";
            // 
            // tmClients
            // 
            this.tmClients.Enabled = true;
            this.tmClients.Interval = 1000;
            this.tmClients.Tick += new System.EventHandler(this.tmClients_Tick);
            this.gbPanel.Text = UIResources.TTL_CTLPANEL;
            this.gbPanel.Name = "gbPanel";
            this.gbParameters.Location = new System.Drawing.Point(6, 19);
            this.gbParameters.Size = new System.Drawing.Size(328, 410);
            this.gbParameters.Text = UIResources.TTL_PARAMETERS;
            this.gbParameters.Name = "gbParameters";
            this.gbComm.Location = new System.Drawing.Point(6, 19);
            this.gbComm.Size = new System.Drawing.Size(316, 72);
            this.gbComm.Text = UIResources.GB_COMM;
            this.gbComm.Name = "gbComm";
            this.lbTrigger.AutoSize = true;
            this.lbTrigger.Location = new System.Drawing.Point(6, 22);
            this.lbTrigger.Text = UIResources.LAB_TRIGGERPC;
            this.lbTrigger.Name = "lbTrigger";
            this.cbTrigger.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTrigger.Location = new System.Drawing.Point(118, 19);
            this.cbTrigger.Size = new System.Drawing.Size(190, 21);
            this.cbTrigger.Name = "cbTrigger";
            this.lbTriggerCon.AutoSize = true;
            this.lbTriggerCon.Location = new System.Drawing.Point(6, 48);
            this.lbTriggerCon.Text = UIResources.LAB_CONSTRING;
            this.lbTriggerCon.Name = "lbTriggerCon";
            this.tbTriggerCon.Location = new System.Drawing.Point(118, 45);
            this.tbTriggerCon.Size = new System.Drawing.Size(190, 20);
            this.tbTriggerCon.Name = "tbTriggerCon";
            this.gbNotifications.Location = new System.Drawing.Point(6, 94);
            this.gbNotifications.Size = new System.Drawing.Size(316, 128);
            this.gbNotifications.Text = UIResources.GB_NOTIFICATIONS;
            this.gbNotifications.Name = "gbNotifications";
            this.lbAlarm.AutoSize = true;
            this.lbAlarm.Location = new System.Drawing.Point(6, 22);
            this.lbAlarm.Text = UIResources.LAB_MSGPROTOCOL;
            this.lbAlarm.Name = "lbAlarm";
            this.cbAlarm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAlarm.Location = new System.Drawing.Point(118, 19);
            this.cbAlarm.Size = new System.Drawing.Size(190, 21);
            this.cbAlarm.Name = "cbAlarm";
            this.lbAlarmCon.AutoSize = true;
            this.lbAlarmCon.Location = new System.Drawing.Point(6, 48);
            this.lbAlarmCon.Text = UIResources.LAB_CONSTRING;
            this.lbAlarmCon.Name = "lbAlarmCon";
            this.tbAlarmCon.Location = new System.Drawing.Point(118, 45);
            this.tbAlarmCon.Size = new System.Drawing.Size(190, 20);
            this.tbAlarmCon.Name = "tbAlarmCon";
            this.lbMessage.AutoSize = true;
            this.lbMessage.Location = new System.Drawing.Point(6, 74);
            this.lbMessage.Text = UIResources.LAB_MESSAGE;
            this.lbMessage.Name = "lbMessage";
            this.tbMessage.Location = new System.Drawing.Point(118, 71);
            this.tbMessage.Size = new System.Drawing.Size(190, 20);
            this.tbMessage.Name = "tbMessage";
            this.lbTake.AutoSize = true;
            this.lbTake.Location = new System.Drawing.Point(6, 100);
            this.lbTake.Text = UIResources.LAB_TAKE;
            this.lbTake.Name = "lbTake";
            this.tbPhotos.Location = new System.Drawing.Point(50, 97);
            this.tbPhotos.Size = new System.Drawing.Size(30, 20);
            this.tbPhotos.Name = "tbPhotos";
            this.lbPhotos.AutoSize = true;
            this.lbPhotos.Location = new System.Drawing.Point(84, 100);
            this.lbPhotos.Text = UIResources.LAB_PHOTOS;
            this.lbPhotos.Name = "lbPhotos";
            this.tbSeconds.Location = new System.Drawing.Point(200, 97);
            this.tbSeconds.Size = new System.Drawing.Size(30, 20);
            this.tbSeconds.Name = "tbSeconds";
            this.lbSecs.AutoSize = true;
            this.lbSecs.Location = new System.Drawing.Point(234, 100);
            this.lbSecs.Text = UIResources.LAB_SECS;
            this.lbSecs.Name = "lbSecs";
            this.gbStorage.Location = new System.Drawing.Point(6, 225);
            this.gbStorage.Size = new System.Drawing.Size(316, 98);
            this.gbStorage.Text = UIResources.GB_STORAGE;
            this.gbStorage.Name = "gbStorage";
            this.lbStorage.AutoSize = true;
            this.lbStorage.Location = new System.Drawing.Point(6, 22);
            this.lbStorage.Text = UIResources.LAB_STPROTOCOL;
            this.lbStorage.Name = "lbStorage";
            this.cbStorage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStorage.Location = new System.Drawing.Point(118, 19);
            this.cbStorage.Size = new System.Drawing.Size(190, 21);
            this.cbStorage.Name = "cbStorage";
            this.lbStorageCon.AutoSize = true;
            this.lbStorageCon.Location = new System.Drawing.Point(6, 48);
            this.lbStorageCon.Text = UIResources.LAB_CONSTRING;
            this.lbStorageCon.Name = "lbStorageCon";
            this.tbStorageCon.Location = new System.Drawing.Point(118, 45);
            this.tbStorageCon.Size = new System.Drawing.Size(190, 20);
            this.tbStorageCon.Name = "tbStorageCon";
            this.lbContainer.AutoSize = true;
            this.lbContainer.Location = new System.Drawing.Point(6, 74);
            this.lbContainer.Text = UIResources.LAB_STCONT;
            this.lbContainer.Name = "lbContainer";
            this.tbContainer.Location = new System.Drawing.Point(118, 71);
            this.tbContainer.Size = new System.Drawing.Size(190, 20);
            this.tbContainer.Name = "tbContainer";
            this.lbStart.AutoSize = true;
            this.lbStart.Location = new System.Drawing.Point(12, 332);
            this.lbStart.Text = UIResources.LAB_STARTD;
            this.lbStart.Name = "lbStart";
            this.dtStart.CustomFormat = UIResources.FMT_DATE;
            this.dtStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtStart.Location = new System.Drawing.Point(124, 329);
            this.dtStart.ShowCheckBox = true;
            this.dtStart.Size = new System.Drawing.Size(190, 20);
            this.dtStart.Name = "dtStart";
            this.lbEnd.AutoSize = true;
            this.lbEnd.Location = new System.Drawing.Point(12, 358);
            this.lbEnd.Text = UIResources.LAB_ENDD;
            this.lbEnd.Name = "lbEnd";
            this.dtEnd.CustomFormat = UIResources.FMT_DATE;
            this.dtEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtEnd.Location = new System.Drawing.Point(124, 355);
            this.dtEnd.ShowCheckBox = true;
            this.dtEnd.Size = new System.Drawing.Size(190, 20);
            this.dtEnd.Name = "dtEnd";
            this.btnSave.Location = new System.Drawing.Point(242, 380);
            this.btnSave.Size = new System.Drawing.Size(80, 26);
            this.btnSave.Text = UIResources.BTN_SAVE;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnSave.Name = "btnSave";
            this.gbControls.Location = new System.Drawing.Point(6, 432);
            this.gbControls.Size = new System.Drawing.Size(328, 110);
            this.gbControls.Text = UIResources.GB_CONTROLS;
            this.gbControls.Name = "gbControls";
            this.lbMode.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.lbMode.Location = new System.Drawing.Point(6, 20);
            this.lbMode.Size = new System.Drawing.Size(316, 20);
            this.lbMode.Name = "lbMode";
            this.btnStart.Location = new System.Drawing.Point(6, 46);
            this.btnStart.Size = new System.Drawing.Size(100, 26);
            this.btnStart.Text = UIResources.BTN_START;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.btnStart.Name = "btnStart";
            this.btnStop.Location = new System.Drawing.Point(112, 46);
            this.btnStop.Size = new System.Drawing.Size(100, 26);
            this.btnStop.Text = UIResources.BTN_STOP;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            this.btnStop.Name = "btnStop";
            this.btnAlarm.Location = new System.Drawing.Point(218, 46);
            this.btnAlarm.Size = new System.Drawing.Size(100, 26);
            this.btnAlarm.Text = UIResources.BTN_ALARM;
            this.btnAlarm.Click += new System.EventHandler(this.btnAlarm_Click);
            this.btnAlarm.Name = "btnAlarm";
            this.btnTest.Location = new System.Drawing.Point(6, 76);
            this.btnTest.Size = new System.Drawing.Size(100, 26);
            this.btnTest.Text = UIResources.BTN_TEST;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            this.btnTest.Name = "btnTest";
            this.btnEndTest.Location = new System.Drawing.Point(112, 76);
            this.btnEndTest.Size = new System.Drawing.Size(100, 26);
            this.btnEndTest.Text = UIResources.BTN_ENDTEST;
            this.btnEndTest.Click += new System.EventHandler(this.btnEndTest_Click);
            this.btnEndTest.Name = "btnEndTest";
            this.gbPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.gbPanel.Width = 342;
            this.gbPanel.Controls.AddRange(new System.Windows.Forms.Control[] { this.gbParameters, this.gbControls });
            this.gbParameters.Controls.AddRange(new System.Windows.Forms.Control[] { this.gbComm, this.gbNotifications, this.gbStorage, this.lbStart, this.dtStart, this.lbEnd, this.dtEnd, this.btnSave });
            this.gbComm.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbTrigger, this.cbTrigger, this.lbTriggerCon, this.tbTriggerCon });
            this.gbNotifications.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbAlarm, this.cbAlarm, this.lbAlarmCon, this.tbAlarmCon, this.lbMessage, this.tbMessage, this.lbTake, this.tbPhotos, this.lbPhotos, this.tbSeconds, this.lbSecs });
            this.gbStorage.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbStorage, this.cbStorage, this.lbStorageCon, this.tbStorageCon, this.lbContainer, this.tbContainer });
            this.gbControls.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbMode, this.btnStart, this.btnStop, this.btnAlarm, this.btnTest, this.btnEndTest });
            // 
            // Watcher
            // 
            this.ClientSize = new System.Drawing.Size(1000, 580);
            this.Controls.Add(this.flpCameras);
            this.Controls.Add(this.gbPanel);
            this.Controls.Add(this.menu);
            this.MainMenuStrip = this.menu;
            this.Name = "Watcher";
            this.Text = UIResources.TTL_WATCHER;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Watcher_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
