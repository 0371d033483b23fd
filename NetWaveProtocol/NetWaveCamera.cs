using System;
using System.Net;
using System.Text;
using WatcherCommons.Interfaces;

namespace NetWaveProtocol
{
	/// <summary>
	/// A NetWave IP camera reached over HTTP: "url=...;user=...;password=...;resolution=..."
	/// </summary>
	public class NetWaveCamera : ICamera
	{
		string _url = "";
		string _user = "";
		string _password = "";
		int _resolution = 32;
		CameraConfiguration _setup = null;

		public NetWaveCamera()
		{
			Width = 640;
			Height = 480;
		}

		public string ConnectionString
		{
			get
			{
				string[] strProperties = { "url=" + _url, "user=" + _user, "password=" + _password,
					"resolution=" + _resolution };
				return string.Join(";", strProperties);
			}
			set
			{
				foreach (string strProperty in value.Split(';'))
				{
					string[] strDef = strProperty.Split(new char[] { '=' }, 2);
					if (string.Compare(strDef[0], "url", true) == 0)
						_url = strDef[1];
					else if (string.Compare(strDef[0], "user", true) == 0)
						_user = strDef[1];
					else if (string.Compare(strDef[0], "password", true) == 0)
						_password = strDef[1];
					else if (string.Compare(strDef[0], "resolution", true) == 0)
						SetResolution(int.Parse(strDef[1]));
				}
			}
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		/// <summary>
		/// Takes the resolution code the camera uses with param=0: 8 is 320x240 and 32 is
		/// 640x480; another code keeps the frame size.
		/// </summary>
		public void SetResolution(int code)
		{
			_resolution = code;
			if (code == 8)
			{
				Width = 320;
				Height = 240;
			}
			else if (code == 32)
			{
				Width = 640;
				Height = 480;
			}
		}

		public byte[] GetFrame()
		{
			using (WebClient client = new WebClient())
			{
				client.Headers.Add("Authorization", "Basic " +
					Convert.ToBase64String(Encoding.UTF8.GetBytes(_user + ":" + _password)));
				return client.DownloadData(_url + (_url.EndsWith("/") ? "" : "/") +
					"snapshot.cgi?user=" + Uri.EscapeDataString(_user) + "&pwd=" + Uri.EscapeDataString(_password));
			}
		}

		/// <summary>
		/// The camera's one settings dialog, which hides instead of closing so it is reused.
		/// </summary>
		public ICameraSetupManager SetupManager
		{
			get
			{
				if (_setup == null)
					_setup = new CameraConfiguration { Camera = this };
				_setup.URL = _url;
				_setup.UserName = _user;
				_setup.Password = _password;
				_setup.Resolution = _resolution;
				return _setup;
			}
		}

		public override string ToString()
		{
			return Properties.Resources.ID_PROTOCOL;
		}
	}
}
