namespace QuameVio.BubbleShooter
{
    /// <summary>The physics layers of the bubbles (board bubbles are on 8; thrown, dropped and flying ones on 10).</summary>
    public enum LayerName
    {
        BubbleInPlay = 10
    }
}
