// Stand-in for Unity Test Tools' UnityTest.TestResultState: the type of ITestResult.ResultState (src/FairWays/
// Library/PackageCache/com.unity.test-framework_1.1.1/.../ITestResult.cs). That file names no value, nothing
// implements ITestResult, and no other src/ file uses the enum, so it has no members here.
namespace UnityTest
{
	public enum TestResultState
	{
	}
}
