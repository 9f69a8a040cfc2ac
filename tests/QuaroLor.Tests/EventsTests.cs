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
	}
}
