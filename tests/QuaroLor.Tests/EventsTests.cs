/*
 * Tests the Events job queue: a raised job comes back once, a duplicate does not queue twice,
 * UNLOAD is handed out before an earlier EXIT, and raising while another thread polls throws
 * nothing.
 */
using System;
using System.Threading;
using QuaroLor;
using Xunit;

namespace QuaroLor.Tests
{
	public class EventsTests
	{
		[Fact]
		public void RaisedJobComesBackOnceAndNothingAfter()
		{
			var events = new Events();
			Assert.Equal(Events.Job.NOTHING, events.checkForUnfinishedJobs());
			events.raise(Events.Job.RESET);
			// The second RESET adds nothing, so the queue holds it once.
			events.raise(Events.Job.RESET);
			Assert.Equal(Events.Job.RESET, events.checkForUnfinishedJobs());
			Assert.Equal(Events.Job.NOTHING, events.checkForUnfinishedJobs());
		}

		[Fact]
		public void UnloadComesBackBeforeExit()
		{
			var events = new Events();
			events.raise(Events.Job.EXIT);
			events.raise(Events.Job.UNLOAD);
			Assert.Equal(Events.Job.UNLOAD, events.checkForUnfinishedJobs());
			Assert.Equal(Events.Job.EXIT, events.checkForUnfinishedJobs());
			Assert.Equal(Events.Job.NOTHING, events.checkForUnfinishedJobs());
		}

		[Fact]
		public void RaisingWhileAnotherThreadPollsThrowsNowhere()
		{
			var events = new Events();
			Exception error = null;
			var raiser = new Thread(() => {
				try {
					for (int i = 0; i < 200000; i++)
						events.raise(i % 2 == 0 ? Events.Job.POWER : Events.Job.SETTINGS);
				} catch (Exception e) {
					// An exception on another thread would not fail the test, so it is kept and
					// asserted after Join.
					error = e;
				}
			});
			raiser.Start();
			while (raiser.IsAlive)
				events.checkForUnfinishedJobs();
			raiser.Join();
			Assert.Null(error);
		}
	}
}
