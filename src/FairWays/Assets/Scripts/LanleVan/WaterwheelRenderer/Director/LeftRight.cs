/// <summary>
/// Left and Right use the distinct bits 1 and 2, so they can be combined with bitwise OR.
/// </summary>
public enum LeftRight
{
    Left = 0x1,
    Right = 0x2
}
