using System.Collections.Concurrent;
using System.Configuration;
using WatcherCommons;

namespace ThiefWatcher
{
	/// <summary>
	/// Configuration is first, so default(CameraMode) is Configuration.
	/// </summary>
	public enum CameraMode { Configuration, Surveillance, Simulacrum, Active }
}
