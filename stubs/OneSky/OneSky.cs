// Stand-in for the OneSky localization client (namespace OneSky): src/ only imports the namespace (`using OneSky;`
// in ActualGame.cs and GameInitializer.cs) and calls nothing in it, so this file only makes the namespace exist.
namespace OneSky
{
	internal static class NamespaceHolder
	{
	}
}
