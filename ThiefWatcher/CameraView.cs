/*
 * Shows one camera as a small panel with its ID, a picture at half the camera's frame size, and
 * buttons for settings, saving, removal and the live view. A WinForms timer set to 1000 ms drives
 * RefreshFrame while Live is on. The camera's setup dialog reports frame size changes, which
 * resize the picture. Saving and removal are handed to the owning Watcher.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ThiefWatcher.Properties;
using WatcherCommons.Interfaces;

namespace ThiefWatcher
{
    /// <summary>
    /// One configured camera in the Watcher: its ID, its picture and its buttons.
    /// </summary>
    public class CameraView : UserControl
    {
        private Label lbID;
        private PictureBox pbFrame;
        private Button btnSettings;
        private Button btnSave;
        private Button btnRemove;
        private Button btnStart;
        private Button btnStop;
        private ToolTip toolTip;
        private Timer timer;
        private System.ComponentModel.IContainer components = null;

        readonly Watcher _watcher;

        internal CameraView(Watcher watcher, string id, ICamera camera)
        {
            InitializeComponent();

            _watcher = watcher;
            ID = id;
            Camera = camera;
            lbID.Text = id;
            toolTip.SetToolTip(btnSettings, UIResources.TTP_SETTINGS);
            toolTip.SetToolTip(btnSave, UIResources.TTP_SAVECFG);
            toolTip.SetToolTip(btnRemove, UIResources.TTP_REMOVECFG);
            toolTip.SetToolTip(btnStart, UIResources.TTP_STARTCAMERA);
            toolTip.SetToolTip(btnStop, UIResources.TTP_STOPCAMERA);
            // This runs after Camera is set, since it reads the camera's frame size.
            FitFrame();
        }

        internal string ID { get; private set; }

        internal ICamera Camera { get; private set; }

        /// <summary>
        /// The last picture taken for the live view.
        /// </summary>
        internal byte[] Frame { get; private set; }

        /// <summary>
        /// Whether the live view is on: the picture is refreshed about once a second.
        /// </summary>
        internal bool Live
        {
            get { return timer.Enabled; }
            set
            {
                timer.Enabled = value;
                // Fetches a picture at once instead of waiting for the first tick.
                if (value)
                    RefreshFrame();
            }
        }

        void FitFrame()
        {
            // The box gets half the frame size: a 640x480 camera gets a 320x240 box, which zoom
            // mode fills.
            pbFrame.Size = new Size(Camera.Width / 2, Camera.Height / 2);
        }

        void RefreshFrame()
        {
            try
            {
                // Frame changes only when GetFrame succeeds; if decoding then fails, Frame holds
                // bytes the box does not show, and the earlier picture stays.
                Frame = Camera.GetFrame();
                Image old = pbFrame.Image;
                // The stream stays open because Image.FromStream needs it for the life of the
                // image.
                pbFrame.Image = Image.FromStream(new MemoryStream(Frame));
                // The old image is disposed only after the box shows the new one.
                if (old != null)
                    old.Dispose();
            }
            catch
            {
            }
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            ICameraSetupManager setup = Camera.SetupManager;
            // Removing first keeps a single subscription when the reused dialog is opened again;
            // removing an absent handler does nothing.
            setup.OnFrameSizeChanged -= Setup_OnFrameSizeChanged;
            setup.OnFrameSizeChanged += Setup_OnFrameSizeChanged;
            setup.ReloadSettings();
            setup.Show();
        }

        private void Setup_OnFrameSizeChanged(object sender, EventArgs e)
        {
            FitFrame();
            // Refetches so the new size shows at once.
            if (Live)
                RefreshFrame();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            _watcher.SaveCamera(this);
            MessageBox.Show(UIResources.MSG_CFGSAVED);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(UIResources.MSG_DELCFG, UIResources.CAP_WARNING, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
                _watcher.RemoveCamera(this);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            Live = true;
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Live = false;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            RefreshFrame();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip and the timer, so this also stops the live view.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbID = new System.Windows.Forms.Label();
            this.pbFrame = new System.Windows.Forms.PictureBox();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pbFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // lbID
            // 
            this.lbID.AutoSize = true;
            this.lbID.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.lbID.Location = new System.Drawing.Point(3, 8);
            this.lbID.Name = "lbID";
            // 
            // btnSettings, btnSave, btnRemove, btnStart, btnStop
            // 
            this.btnSettings.Location = new System.Drawing.Point(160, 3);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(28, 28);
            this.btnSettings.Text = "⚙";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            this.btnSave.Location = new System.Drawing.Point(190, 3);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(28, 28);
            this.btnSave.Text = "✔";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnRemove.Location = new System.Drawing.Point(220, 3);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(28, 28);
            this.btnRemove.Text = "✖";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            this.btnStart.Location = new System.Drawing.Point(250, 3);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(28, 28);
            this.btnStart.Text = "▶";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.btnStop.Location = new System.Drawing.Point(280, 3);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(28, 28);
            this.btnStop.Text = "■";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // pbFrame
            // 
            this.pbFrame.BackColor = System.Drawing.Color.Black;
            this.pbFrame.Location = new System.Drawing.Point(0, 34);
            this.pbFrame.Name = "pbFrame";
            this.pbFrame.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // CameraView
            // 
            this.AutoSize = true;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lbID);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.pbFrame);
            this.Name = "CameraView";
            ((System.ComponentModel.ISupportInitialize)(this.pbFrame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
