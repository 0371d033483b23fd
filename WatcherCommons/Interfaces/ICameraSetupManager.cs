using System;

namespace WatcherCommons.Interfaces
{
    /// <summary>
    /// The settings dialog of a camera protocol.
    /// </summary>
    public interface ICameraSetupManager
    {
        void ReloadSettings();

        string URL { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        int Resolution { get; set; }

        /// <summary>
        /// Raised with the camera as sender when its frame size changes.
        /// </summary>
        event EventHandler OnFrameSizeChanged;

        void Show();
    }
}
