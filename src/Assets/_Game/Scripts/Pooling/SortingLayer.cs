/// <summary>
/// Puts the renderers of the object and its children on a sorting layer: SetSortingLayer under the name
/// (sortingLayerName) that the boss and placemat scripts use.
/// </summary>
public class SortingLayer : QuameVio.BubbleShooter.SetSortingLayer
{
    public string sortingLayerName
    {
        get { return sortingLayer; }
        set { sortingLayer = value; }
    }
}
