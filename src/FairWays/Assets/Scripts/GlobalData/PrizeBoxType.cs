/// <summary>
/// Lists prize box kinds: None, Bronze, Silver, Gold and MivilinLily.
/// </summary>
public enum PrizeBoxType
{
    None,
    Bronze, 
    Silver, 
    Gold, 
    MivilinLily
}
