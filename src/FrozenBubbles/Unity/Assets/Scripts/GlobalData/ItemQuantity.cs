/// <summary>
/// Pairs an item id with an integer quantity.
/// </summary>
public struct ItemQuantity
{
    public string itemId;

    public int quantity;
}
