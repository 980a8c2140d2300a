using UnityEngine;

/// <summary>The id a new player gets: the device's own id.</summary>
public static class PlayerIdHelper
{
	/// <summary>
	/// On a platform without a device id, Unity returns SystemInfo.unsupportedIdentifier.
	/// </summary>
	public static string GetPlayerId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
