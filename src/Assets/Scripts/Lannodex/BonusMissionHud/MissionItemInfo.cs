/*
 * Maps a mission item id to the singular and plural names that GetItemName returns, each either a
 * localization key or plain text.
 */
using System;

using UnityEngine;

[Serializable]
public class MissionItemInfo {
    public string itemId;
    public string prettyNameSingular;
    public string prettyNamePlural;
}
