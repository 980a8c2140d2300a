/// <summary>
/// row and col are settable but layer is read-only, so a cell can be moved but not relayered
/// through this interface.
/// </summary>
public interface IGridCell
{
    // Position:
    int row { get; set; }
    int col { get; set; }

    // Layering info:
    int layer { get; }
}
