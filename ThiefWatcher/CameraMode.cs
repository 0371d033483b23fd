namespace ThiefWatcher
{
	/// <summary>
	/// Configuration is listed first, so it is the default value zero.
	/// </summary>
	public enum CameraMode { Configuration, Surveillance, Simulacrum, Active }
}
