/// <summary>
/// Lists the two kinds of player gift: coins or hearts.
/// </summary>
public enum PlayerGiftType { COINS, HEARTS }
