// Stand-in for LitJson (namespace LitJson): src/ only imports the namespace (ItemGoal.cs) and calls nothing in
// it; this one type makes the namespace exist. Nothing is read or written through it.
namespace LitJson
{
	public static class JsonMapper
	{
	}
}
