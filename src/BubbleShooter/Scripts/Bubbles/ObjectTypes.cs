namespace QuameVio.Lannodex {
    /// <summary>The bubble type ids (BubbleType) of the objects the Lannodex rules count.</summary>
    public enum ObjectTypes {
        Bubble = BubbleType.NormalColored,
        Item = BubbleType.ItemBubble,
        NpcMivilin = BubbleType.NpcBubble,
        BombBubble = BubbleType.SuperBubble,
        BounceBubble = BubbleType.BounceSuper,
        ExplodeBubble = BubbleType.NorthSuper,
        VerticalSplitBubble = BubbleType.VSplit
    }
}
