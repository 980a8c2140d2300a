using UnityEngine;

/// <summary>
/// The bundle version of this build (the player settings' version), as the build step writes it for the analytics
/// client version and the support e-mail.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string version = Application.version;
}
