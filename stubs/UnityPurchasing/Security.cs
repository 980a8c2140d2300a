// Stand-in for Unity IAP's receipt validation namespace (UnityEngine.Purchasing.Security): src/ only imports it
// (Analytics.cs, DeeplinkPurchasing.cs) and calls nothing in it; this one type makes the namespace exist.
namespace UnityEngine.Purchasing.Security
{
	/// <summary>A validated receipt (no receipt is validated: the stand-in has no validator).</summary>
	public interface IPurchaseReceipt
	{
	}
}
