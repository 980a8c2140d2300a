/*
 * One item a mission asks for: its id, how many of it the mission's levels hold and how many the
 * player has reached. Equality compares all three fields, while the hash uses only the name, which
 * equal goals always share.
 */
using System;

using LitJson;

public struct ItemGoal : IEquatable<ItemGoal> {
    public string itemName;
    public int totalQuantity;
    public int currentQuantity;

    public ItemGoal(ItemGoal toClone) {
        this.itemName = toClone.itemName;
        this.totalQuantity = toClone.totalQuantity;
        this.currentQuantity = toClone.currentQuantity;
    }

    public override int GetHashCode() {
        return itemName.GetHashCode();
    }

    public bool Equals(ItemGoal other) {
        return itemName == other.itemName &&
            totalQuantity == other.totalQuantity &&
            currentQuantity == other.currentQuantity;
    }
}
