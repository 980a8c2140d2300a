/*
 * String names for the super bubble kinds, including "None" for no super.
 */
using QuameVio.BubbleShooter;

public class SuperType
{
    public const string none = "None";
    public const string north = "North";
    public const string bomb = "Bomb";
    public const string vSplit = "V Split";
    public const string bounce = "Bounce";
}
