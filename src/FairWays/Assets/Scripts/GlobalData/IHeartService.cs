using System;

/// <summary>
/// Functionality for managing hearts, either remote or locally
/// </summary>
public interface IHeartService
{
    /// <summary>Called when the number of hearts have changed.</summary>
    event Action<int> HeartCountChanged;

    /// <summary>Number of hearts available</summary>
    int heartsRemaining { get; }

    /// <summary>Number of extra hearts available</summary>
    int extraHearts { get; }

    /// <summary>Maximum number of hearts available</summary>
    int maxHearts { get; }

    /// <summary>True if player has unlimited hearts</summary>
    bool unlimitedHeartsActive { get; }

    /// <summary>Unlimited heart time left in TimeSpan</summary>
    TimeSpan? unlimitedHeartsTimeLeft { get; }

    /// <summary>Time until next heart in TimeSpan</summary>
    TimeSpan? timeUntilNextHeart { get; }

    /// <summary>Total heart regeneration time in TimeSpan</summary>
    TimeSpan totalHeartRegenTime { get; }

    /// <summary>
    /// Removes a heart (only removes if there are hearts to remove).
    /// </summary>
    /// <returns>True if the heart was successfully removed</returns>
    bool RemoveHeart();

    /// <summary>
    /// Adds a heart (does not add if heart count == max)
    /// </summary>
    /// <returns>True if the heart was successfully added</returns>
    bool AddHeart();

    /// <summary>
    /// Fills the number of hearts to max
    /// </summary>
    void FillHearts();
}
