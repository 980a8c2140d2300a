/// <summary>
/// Lists how a level ends: won, lost, quit or closed.
/// </summary>
public enum LevelOutcome
{
  WON,
  LOST,
  QUIT,
  CLOSED
}
