/*
 * Declares a read-only view of a test result, covering its state, message, logs, timing and stack
 * trace, and the byte-backed set of result states it reports.
 */
using UnityTest;

	public interface ITestResult
	{
		TestResultState ResultState { get; }
		string Message { get; }
		string Logs { get; }
		bool Executed { get; }
		string Name { get; }
		string FullName { get; }
		string Id { get;}
		bool IsSuccess { get; }
		double Duration { get; }
		string StackTrace { get; }
		bool IsIgnored { get; }
	}

namespace UnityTest
{
	public enum TestResultState : byte
	{
		Inconclusive,
		NotRunnable,
		Skipped,
		Ignored,
		Success,
		Failure,
		Error,
		Cancelled
	}
}
