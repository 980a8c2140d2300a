/// <summary>
/// Lists bonus mission states: accepted, progress, completed or failed.
/// </summary>
public enum BonusMissionEffector
{ 
    ACCEPTED,
    PROGRESS,
    COMPLETED,
    FAILED
}
