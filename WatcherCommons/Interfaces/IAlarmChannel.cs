namespace WatcherCommons.Interfaces
{
    /// <summary>
    /// An alarm protocol: sends MessageText to the destinations of ConnectionString.
    /// </summary>
    public interface IAlarmChannel
    {
        string ConnectionString { get; set; }

        string MessageText { get; set; }

        void Initialice();

        void SendAlarm();
    }
}
