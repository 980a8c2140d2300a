/// <summary>
/// Game modes are numbered 1 to 4, so the default value 0 names no mode.
/// </summary>
public enum GameMode
{
    PopBubbles = 1,
    RescueMivilin = 2,
    BossOnly = 3,
    BossWithNpc = 4
}
