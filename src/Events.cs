/*
 * Passes job requests between threads. raise sets the flag for one job, and checkForUnfinishedJobs
 * takes one pending flag, clears it and returns that job, or Job.NOTHING when none is set. Both
 * ManualResetEvents start signaled so neither side blocks at first, and the lock guards the
 * dictionary.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;

namespace QuaroLor
{
	public class Events
	{
	    public enum Job { UNLOAD, LOAD, POWER, RESET, EXIT, SETTINGS, NOTHING }

	    private ManualResetEvent raiseEvent;
	    private ManualResetEvent fetchEvent;
	    private Dictionary<int, bool> jobs;

	    public Events()
	    {
		jobs = new Dictionary<int, bool>();
		jobs[(int)Job.UNLOAD] = false;
		jobs[(int)Job.LOAD] = false;
		jobs[(int)Job.POWER] = false;
		jobs[(int)Job.RESET] = false;
		jobs[(int)Job.EXIT] = false;
		jobs[(int)Job.SETTINGS] = false;

			raiseEvent = new ManualResetEvent(true);
		fetchEvent = new ManualResetEvent(true);
	    }

	    public void raise(Job job)
	    {
		// Waits while a fetch is in progress before setting the flag; the lock keeps the write
		// out of a fetch that starts meanwhile.
		fetchEvent.WaitOne();
		raiseEvent.Reset();
		lock (jobs)
		    jobs[(int)job] = true;
		raiseEvent.Set();
	    }

	    /// <summary>
	    /// Each call returns at most one job, so several raised jobs come out over several calls.
	    /// Raising the same job twice before a fetch yields it once.
	    /// </summary>
	    public Job checkForUnfinishedJobs()
		{
		raiseEvent.WaitOne();
		fetchEvent.Reset();
		lock (jobs)
		foreach(var job in jobs)
		{
			if(isPending((Job)job.Key))
			{
			    fetched((Job)job.Key);
			    fetchEvent.Set();
			    return (Job)job.Key;
			}
		}
		fetchEvent.Set();
		return Job.NOTHING;
	    }

	    private void fetched(Job job)
	    {
		jobs[(int)job] = false;
	    }

	    private bool isPending(Job job)
	    {
		return jobs[(int)job];
	    }
	}
}
