using System;

/// <summary>
/// Functionality for when the bubble shooter is being used in the collection
/// </summary>
public interface ICollectionBubbleShooter
{
    /// <summary>
    /// True if the loaded level is a collections level, false otherwise
    /// </summary>
    bool isCollectionLevel { get; }

    /// <summary>
    /// Gets the collection goals of the current collection scene
    /// </summary>
    ItemGoal[] collectionGoals { get; }

    /// <summary>
    /// Gets called when an item is destroyed in the collection
    /// </summary>
    event Action<ItemProgress> CollectionCountUpdated;
}
