using System;

namespace WatcherCommons.Interfaces
{
    /// <summary>
    /// A trigger protocol: raises OnTriggerFired while started.
    /// </summary>
    public interface ITrigger
    {
        string ConnectionString { get; set; }

        event EventHandler OnTriggerFired;

        void Initialize();

        void Start();

        void Stop();
    }
}
