namespace WatcherCommons.Interfaces
{
    /// <summary>
    /// A camera protocol: its connection, frame size, current picture and settings dialog.
    /// </summary>
    public interface ICamera
    {
        /// <summary>
        /// "url=...;user=...;password=...;resolution=..."
        /// </summary>
        string ConnectionString { get; set; }

        int Width { get; }

        int Height { get; }

        /// <summary>
        /// The current picture, as the camera encodes it.
        /// </summary>
        byte[] GetFrame();

        ICameraSetupManager SetupManager { get; }
    }
}
