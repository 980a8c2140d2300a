/// <summary>
/// Holds an item id with its before and after quantities and a total quantity.
/// </summary>
public struct ItemProgress
{
    public string stringId;

    public int beforeQuantity;

    public int afterQuantity;

    public int totalQuantity;
}
