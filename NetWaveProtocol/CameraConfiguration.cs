/*
 * Holds a fixed dialog that reads and changes a network camera's image settings and sends move
 * commands, all over HTTP GET requests built from URL, UserName and Password. On load and on
 * ReloadSettings it fetches the camera's current values, parses them into a dictionary and puts
 * them into the controls. User changes to the sliders, flip box, resolution buttons and arrow
 * buttons each send one request through RequestCommand. A resolution change also updates Camera
 * and raises OnFrameSizeChanged. URL, UserName, Password and Camera must be set before the form
 * loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.IO;
using System.Collections.Specialized;
using NetWaveProtocol.Properties;

namespace NetWaveProtocol
{
	public class CameraConfiguration : Form, WatcherCommons.Interfaces.ICameraSetupManager
	{
		private Label LBrightness;
		private TrackBar TBBrightness;
		private Label LContrast;
		private TrackBar TBContrast;
		private CheckBox CBFlip;
		private Button BUp;
		private Button BLeft;
		private Button BRight;

		/// <summary>
		/// One flag per arrow button; each click sends one of that button's two commands and flips
		/// the flag, so clicks alternate between them.
		/// </summary>
		bool _bMoveUp = false;
		bool _bMoveDown = false;
		bool _bMoveLeft = false;
		bool _bMoveRight = false;

		private Button BDown;

		private RadioButton rb320;
		private RadioButton rb640;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Captions come from UIResources after InitializeComponent, replacing the literal texts
		/// the designer assigns.
		/// </summary>
		public CameraConfiguration()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Text = UIResources.TTL_CAMERACONTROL;
			LBrightness.Text = UIResources.LAB_BRIGHTNESS;
			LContrast.Text = UIResources.LAB_CONTRAST;

			CBFlip.Text = UIResources.LAB_FLIP;
		}

		//implementation of ICameraSetupManager
		public void ReloadSettings()
		{
			// The cursor is put back to default on both the success and the error path.
			try
			{
				this.Cursor = Cursors.WaitCursor;

				GetCurrentSettings();

				this.Cursor = Cursors.Default;
			}
			catch (Exception ex)
			{
				this.Cursor = Cursors.Default;
				MessageBox.Show(ex.Message);
			}

		}

		public string URL
		{
			get;set;
		}

		public string UserName
		{
			get;set;
		}

		public string Password
		{
			get;set;
		}

		public int Resolution
		{
			get;set;
		}

	  /// <summary>
	  /// Raised with Camera as the sender after a resolution has been applied to it.
	  /// </summary>
	  public event EventHandler OnFrameSizeChanged = null;

	  public NetWaveCamera Camera
	  {
	    get;set;
	  }

		/// <summary>
		/// Sends a GET with a Basic Authorization header holding base64 of UTF-8
		/// "UserName:Password" and a 2000 ms timeout, and returns the whole body. A failed or
		/// timed-out request throws from GetResponse.
		/// </summary>
		private string RequestCommand(string url)
		{
			string credentials = UserName + ":" + Password;
			UTF8Encoding encoding = new UTF8Encoding();
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
			request.Method = "GET";
			request.Timeout = 2000;
			request.Headers.Add("Authorization", "Basic " + 
				System.Convert.ToBase64String(encoding.GetBytes(credentials)));
			using (WebResponse response = request.GetResponse())
			{
				Stream stream = response.GetResponseStream();
				StreamReader reader = new StreamReader(stream, Encoding.UTF8);
				string result = reader.ReadToEnd();

				return result;
			}
		}

		/// <summary>
		/// Parses lines such as "var brightness=128;" by deleting "var " and ";" and splitting on
		/// '=', giving key "brightness" and value "128".
		/// </summary>
		private StringDictionary DecodeResponse(string response)
		{
			StringDictionary dict = new StringDictionary();

			StringReader sr = new StringReader(response);
			string line = sr.ReadLine();

			while (line != null)
			{
				line = line.Replace("var ", "");
				line = line.Replace(";", "");

				string[] words = line.Split('=');

				// A repeated key keeps the last value. A line without '=' throws here, and
				// GetCurrentSettings' empty catch absorbs it.
				dict[words[0]] = words[1];

				line = sr.ReadLine();
			}

			return dict;
		}

	  private void GetCurrentSettings()
	  {
	    try
	    {
	      string url = URL + (URL.EndsWith("/") ? "" : "/") +
	                   "get_camera_params.cgi?user=" + Uri.EscapeDataString(UserName) + "&pwd=" + Uri.EscapeDataString(Password);
	      string response = RequestCommand(url);
	      StringDictionary values = DecodeResponse(response);

	      // A missing key gives null, which Convert.ToInt32 turns into 0. A value outside the
	      // slider range (0–255 for brightness, 0–6 for contrast) throws and ends the update.
	      TBBrightness.Value = Convert.ToInt32(values["brightness"]);
	      TBContrast.Value = Convert.ToInt32(values["contrast"]);
	      // Changing Checked raises CheckedChanged, so a new flip value is sent back to the camera
	      // through CBFlip_CheckedChanged.
	      CBFlip.Checked = values["flip"] == "2";

	      // Only "8" and "32" select a button. Setting one raises its handler, which sends its own
	      // resolution request and raises OnFrameSizeChanged.
	      rb320.Checked = values["resolution"] == "8";
	      rb640.Checked = values["resolution"] == "32";

	      // int.Parse throws on a missing key. Controls already set keep their new values.
	      Camera.SetResolution(int.Parse(values["resolution"]));

	      if(OnFrameSizeChanged != null)
	        OnFrameSizeChanged(Camera, EventArgs.Empty);
	    }
	    catch
	    {
	    }
	  }

		/// <summary>
		/// Scroll fires only on user moves, not when GetCurrentSettings assigns Value, so loading
		/// sends no brightness request.
		/// </summary>
		private void TBBrightness_Scroll(object sender, EventArgs e)
		{
			try
			{
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"camera_control.cgi?param=1&value=" + TBBrightness.Value.ToString();

				RequestCommand(url);
			}
			catch 
			{
			}
		}

		private void TBContrast_Scroll(object sender, EventArgs e)
		{
			try
			{
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"camera_control.cgi?param=2&value=" + TBContrast.Value.ToString();

				RequestCommand(url);
			}
			catch
			{
			}
		}

		private void CBFlip_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// Checked sends "2", the same value GetCurrentSettings reads as flipped.
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"camera_control.cgi?param=5&value=" + 
					(CBFlip.Checked ? "2" : "0");

				RequestCommand(url);
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Acts only on the button that became checked, not on the one being cleared.
		/// </summary>
		private void rb640_CheckedChanged(object sender, EventArgs e)
		{
			if (rb640.Checked)
			{
				try
				{
					string url = URL + (URL.EndsWith("/") ? "" : "/") +
						"camera_control.cgi?param=0&value=32";

					RequestCommand(url);

					rb320.Checked = false;

					Resolution = 32;

			    Camera.SetResolution(32);

          if (OnFrameSizeChanged != null)
            OnFrameSizeChanged(Camera, EventArgs.Empty);				
				}
				catch
				{
					// On failure the button is cleared, and Resolution and Camera keep their
					// previous values.
					rb640.Checked = false;
				}
			}
		}

		private void rb320_CheckedChanged(object sender, EventArgs e)
		{
			if (rb320.Checked)
			{
				try
				{
					string url = URL + (URL.EndsWith("/") ? "" : "/") +
						"camera_control.cgi?param=0&value=8";

					RequestCommand(url);

					rb640.Checked = false;

					Resolution = 8;

          Camera.SetResolution(8);

          if (OnFrameSizeChanged != null)
            OnFrameSizeChanged(Camera, EventArgs.Empty);				
				}
				catch
				{
					rb320.Checked = false;
				}
			}
		}

		private void BUp_Click(object sender, EventArgs e)
		{
			try
			{
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"decoder_control.cgi?command=";

				if (_bMoveUp)
				{
					url += "3";
				}
				else
				{
					url += "2";
				}

				RequestCommand(url);

				// The flag changes only after the request succeeds, so a failed click sends the
				// same command again next time.
				_bMoveUp = !_bMoveUp;
			}
			catch
			{
			}

		}

		private void BDown_Click(object sender, EventArgs e)
		{
			try
			{
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"decoder_control.cgi?command=";

				if (_bMoveDown)
				{
					url += "1";
				}
				else
				{
					url += "0";
				}

				RequestCommand(url);

				_bMoveDown = !_bMoveDown;
			}
			catch
			{
			}

		}

		private void BLeft_Click(object sender, EventArgs e)
		{
			try
			{
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"decoder_control.cgi?command=";

				if (_bMoveLeft)
				{
					url += "7";
				}
				else
				{
					url += "6";
				}

				RequestCommand(url);

				_bMoveLeft = !_bMoveLeft;
			}
			catch
			{
			}

		}

		private void BRight_Click(object sender, EventArgs e)
		{
			try
			{
				string url = URL + (URL.EndsWith("/") ? "" : "/") +
					"decoder_control.cgi?command=";

				if (_bMoveRight)
				{
					url += "5";
				}
				else
				{
					url += "4";
				}

				RequestCommand(url);

				_bMoveRight = !_bMoveRight;
			}
			catch
			{
			}

		}
		/// <summary>
		/// Each time the form loads, the controls are refilled from the camera.
		/// </summary>
		private void CameraConfiguration_Load(object sender, EventArgs e)
		{
			GetCurrentSettings();
		}

		private void CameraConfiguration_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancelling the user's close keeps the instance and its loaded state for reuse; an
			// application exit or a shutdown closes it.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;

				Hide();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed, and only on an explicit dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraConfiguration));
			this.LBrightness = new System.Windows.Forms.Label();
			this.TBBrightness = new System.Windows.Forms.TrackBar();
			this.LContrast = new System.Windows.Forms.Label();
			this.TBContrast = new System.Windows.Forms.TrackBar();
			this.CBFlip = new System.Windows.Forms.CheckBox();
			this.BUp = new System.Windows.Forms.Button();
			this.BLeft = new System.Windows.Forms.Button();
			this.BRight = new System.Windows.Forms.Button();
			this.BDown = new System.Windows.Forms.Button();
			this.rb320 = new System.Windows.Forms.RadioButton();
			this.rb640 = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.TBBrightness)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TBContrast)).BeginInit();
			this.SuspendLayout();
			// 
			// LBrightness
			// 
			this.LBrightness.AutoSize = true;
			this.LBrightness.Location = new System.Drawing.Point(23, 31);
			this.LBrightness.Name = "LBrightness";
			this.LBrightness.Size = new System.Drawing.Size(59, 13);
			this.LBrightness.TabIndex = 0;
			this.LBrightness.Text = "Brightness:";
			// 
			// TBBrightness
			// 
			this.TBBrightness.LargeChange = 10;
			this.TBBrightness.Location = new System.Drawing.Point(26, 58);
			this.TBBrightness.Maximum = 255;
			this.TBBrightness.Name = "TBBrightness";
			this.TBBrightness.Size = new System.Drawing.Size(293, 45);
			this.TBBrightness.TabIndex = 1;
			this.TBBrightness.TickFrequency = 16;
			this.TBBrightness.Scroll += new System.EventHandler(this.TBBrightness_Scroll);
			// 
			// LContrast
			// 
			this.LContrast.AutoSize = true;
			this.LContrast.Location = new System.Drawing.Point(26, 110);
			this.LContrast.Name = "LContrast";
			this.LContrast.Size = new System.Drawing.Size(49, 13);
			this.LContrast.TabIndex = 2;
			this.LContrast.Text = "Contrast:";
			// 
			// TBContrast
			// 
			this.TBContrast.LargeChange = 1;
			this.TBContrast.Location = new System.Drawing.Point(26, 138);
			this.TBContrast.Maximum = 6;
			this.TBContrast.Name = "TBContrast";
			this.TBContrast.Size = new System.Drawing.Size(293, 45);
			this.TBContrast.TabIndex = 3;
			this.TBContrast.Scroll += new System.EventHandler(this.TBContrast_Scroll);
			// 
			// CBFlip
			// 
			this.CBFlip.AutoSize = true;
			this.CBFlip.Location = new System.Drawing.Point(29, 200);
			this.CBFlip.Name = "CBFlip";
			this.CBFlip.Size = new System.Drawing.Size(90, 17);
			this.CBFlip.TabIndex = 4;
			this.CBFlip.Text = "Flip horizontal";
			this.CBFlip.UseVisualStyleBackColor = true;
			this.CBFlip.CheckedChanged += new System.EventHandler(this.CBFlip_CheckedChanged);
			// 
			// BUp
			// 
			this.BUp.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BUp.Location = new System.Drawing.Point(464, 21);
			this.BUp.Name = "BUp";
			this.BUp.Size = new System.Drawing.Size(32, 32);
			this.BUp.TabIndex = 5;
			this.BUp.Text = "▲";
			this.BUp.UseVisualStyleBackColor = true;
			this.BUp.Click += new System.EventHandler(this.BUp_Click);
			// 
			// BLeft
			// 
			this.BLeft.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BLeft.Location = new System.Drawing.Point(423, 58);
			this.BLeft.Name = "BLeft";
			this.BLeft.Size = new System.Drawing.Size(35, 32);
			this.BLeft.TabIndex = 6;
			this.BLeft.Text = "◄";
			this.BLeft.UseVisualStyleBackColor = true;
			this.BLeft.Click += new System.EventHandler(this.BLeft_Click);
			// 
			// BRight
			// 
			this.BRight.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BRight.Location = new System.Drawing.Point(502, 58);
			this.BRight.Name = "BRight";
			this.BRight.Size = new System.Drawing.Size(32, 32);
			this.BRight.TabIndex = 8;
			this.BRight.Text = "►";
			this.BRight.UseVisualStyleBackColor = true;
			this.BRight.Click += new System.EventHandler(this.BRight_Click);
			// 
			// BDown
			// 
			this.BDown.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.BDown.Location = new System.Drawing.Point(464, 96);
			this.BDown.Name = "BDown";
			this.BDown.Size = new System.Drawing.Size(32, 32);
			this.BDown.TabIndex = 9;
			this.BDown.Text = "▼";
			this.BDown.UseVisualStyleBackColor = true;
			this.BDown.Click += new System.EventHandler(this.BDown_Click);
			// 
			// rb320
			// 
			this.rb320.AutoSize = true;
			this.rb320.Location = new System.Drawing.Point(388, 200);
			this.rb320.Name = "rb320";
			this.rb320.Size = new System.Drawing.Size(66, 17);
			this.rb320.TabIndex = 10;
			this.rb320.Text = "320x200";
			this.rb320.UseVisualStyleBackColor = true;
			this.rb320.CheckedChanged += new System.EventHandler(this.rb320_CheckedChanged);
			// 
			// rb640
			// 
			this.rb640.AutoSize = true;
			this.rb640.Checked = true;
			this.rb640.Location = new System.Drawing.Point(468, 200);
			this.rb640.Name = "rb640";
			this.rb640.Size = new System.Drawing.Size(66, 17);
			this.rb640.TabIndex = 11;
			this.rb640.TabStop = true;
			this.rb640.Text = "640x480";
			this.rb640.UseVisualStyleBackColor = true;
			this.rb640.CheckedChanged += new System.EventHandler(this.rb640_CheckedChanged);
			// 
			// CameraConfiguration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(562, 245);
			this.Controls.Add(this.rb640);
			this.Controls.Add(this.rb320);
			this.Controls.Add(this.BDown);
			this.Controls.Add(this.BRight);
			this.Controls.Add(this.BLeft);
			this.Controls.Add(this.BUp);
			this.Controls.Add(this.CBFlip);
			this.Controls.Add(this.TBContrast);
			this.Controls.Add(this.LContrast);
			this.Controls.Add(this.TBBrightness);
			this.Controls.Add(this.LBrightness);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CameraConfiguration";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CameraConfiguration";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CameraConfiguration_FormClosing);
			this.Load += new System.EventHandler(this.CameraConfiguration_Load);
			((System.ComponentModel.ISupportInitialize)(this.TBBrightness)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TBContrast)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
