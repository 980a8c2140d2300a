/*
 * Integer ids for bubble kinds, kept as constants instead of an enum. The values are not
 * sequential (NormalColored is 1, SuperBubble 42, RainbowBubble 6), so compare by name and assume
 * no order or range.
 */
namespace QuameVio.Lannodex {
    public class BubbleType {
        public const int Unsupported = 0;
        public const int NormalColored = 1;
        public const int SuperBubble = 42;
        public const int BounceSuper = 43;
        public const int NorthSuper = 44;
        public const int VSplit = 45;
        public const int RainbowBubble = 6;
        public const int ItemBubble = 2;

        public const int NpcBubble = 33;
        public const int FreezeBall = 88;
        public const int ChompyBubble = 5;
        public const int PrimeExplodeBubble = 11;
        public const int StoneBubble = 8;
        public const int CoverBubble = 12;
        public const int MorphBubble = 13;
        public const int CloudBubble = 14;
    }
}
