/*
 * Collects a new camera's ID, protocol, URL, user name and password and hands them to the Watcher,
 * which reports any error as text. The protocol list is filled from the names of the given
 * protocols.
 */
using System;
using System.Windows.Forms;
using ThiefWatcher.Configuration;
using ThiefWatcher.Properties;

namespace ThiefWatcher
{
    /// <summary>
    /// The new camera dialog: ID, camera protocol, URL, user name and password.
    /// </summary>
    public class NewCamera : Form
    {
        private Label lbID;
        private TextBox tbID;
        private Label lbProtocol;
        private ComboBox cbProtocol;
        private Label lbURL;
        private TextBox tbURL;
        private Label lbUserName;
        private TextBox tbUserName;
        private Label lbPassword;
        private TextBox tbPassword;
        private Button btnAccept;

        readonly Watcher _watcher;

        internal NewCamera(Watcher watcher, System.Collections.Generic.IEnumerable<ProtocolData> protocols)
        {
            InitializeComponent();

            _watcher = watcher;
            this.Text = UIResources.TTL_SELCAMERA;
            lbID.Text = UIResources.TTP_IDENTIFY;
            lbProtocol.Text = UIResources.MSG_PROTOCOLS;
            lbURL.Text = UIResources.LAB_URL;
            lbUserName.Text = UIResources.LAB_USERNAME;
            lbPassword.Text = UIResources.LAB_PASSWORD;
            btnAccept.Text = UIResources.BTN_ACCEPT;
            foreach (ProtocolData protocol in protocols)
                cbProtocol.Items.Add(protocol.Name);
            // The first protocol is preselected; with no protocols, SelectedItem stays null.
            if (cbProtocol.Items.Count > 0)
                cbProtocol.SelectedIndex = 0;
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            // Only the ID is trimmed. A null result means the camera was added; otherwise the text
            // is shown and the dialog stays open so the entry can be corrected.
            string error = _watcher.AddCamera(tbID.Text.Trim(), (string)cbProtocol.SelectedItem, tbURL.Text,
                tbUserName.Text, tbPassword.Text);
            if (error != null)
                MessageBox.Show(error, UIResources.CAP_WARNING);
            else
                Close();
        }

        /// <summary>
        /// The accept button is the form's AcceptButton, so pressing Enter in any field submits.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbID = new System.Windows.Forms.Label();
            this.tbID = new System.Windows.Forms.TextBox();
            this.lbProtocol = new System.Windows.Forms.Label();
            this.cbProtocol = new System.Windows.Forms.ComboBox();
            this.lbURL = new System.Windows.Forms.Label();
            this.tbURL = new System.Windows.Forms.TextBox();
            this.lbUserName = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.lbPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.btnAccept = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.lbID.Location = new System.Drawing.Point(12, 15);
            this.lbID.Size = new System.Drawing.Size(100, 20);
            this.lbProtocol.Location = new System.Drawing.Point(12, 45);
            this.lbProtocol.Size = new System.Drawing.Size(100, 20);
            this.lbURL.Location = new System.Drawing.Point(12, 75);
            this.lbURL.Size = new System.Drawing.Size(100, 20);
            this.lbUserName.Location = new System.Drawing.Point(12, 105);
            this.lbUserName.Size = new System.Drawing.Size(100, 20);
            this.lbPassword.Location = new System.Drawing.Point(12, 135);
            this.lbPassword.Size = new System.Drawing.Size(100, 20);
            // 
            // fields
            // 
            this.tbID.Location = new System.Drawing.Point(120, 12);
            this.tbID.Name = "tbID";
            this.tbID.Size = new System.Drawing.Size(240, 20);
            this.cbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProtocol.Location = new System.Drawing.Point(120, 42);
            this.cbProtocol.Name = "cbProtocol";
            this.cbProtocol.Size = new System.Drawing.Size(240, 21);
            this.tbURL.Location = new System.Drawing.Point(120, 72);
            this.tbURL.Name = "tbURL";
            this.tbURL.Size = new System.Drawing.Size(240, 20);
            this.tbUserName.Location = new System.Drawing.Point(120, 102);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(240, 20);
            this.tbPassword.Location = new System.Drawing.Point(120, 132);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(240, 20);
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // btnAccept
            // 
            this.btnAccept.Location = new System.Drawing.Point(280, 165);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(80, 26);
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // NewCamera
            // 
            this.AcceptButton = this.btnAccept;
            this.ClientSize = new System.Drawing.Size(375, 205);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbID, this.tbID, this.lbProtocol,
                this.cbProtocol, this.lbURL, this.tbURL, this.lbUserName, this.tbUserName, this.lbPassword,
                this.tbPassword, this.btnAccept });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewCamera";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
