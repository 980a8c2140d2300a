/// <summary>
/// Lists the causes of a life change, such as regeneration, purchase, use and sending.
/// </summary>
public enum LifeEffector
{
   REGENERATED,
   BOOSTER,
   PURCHASED,
   USED,
   LEVELLOST,
   LEVELQUIT,
   SENT,
   RECEIVED,
   VIDEO,
   EMPTIED
}
