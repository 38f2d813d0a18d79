/*
 * Base for a task that runs performThreadAction either on a new named thread or on the caller's
 * thread, as chosen in the constructor, and forces a garbage collection once the action returns.
 */
namespace lanvatec.threading
{
	using System;

	using System.Threading;

	/// <summary>
	/// Summary description for AThread.
	/// </summary>
	public abstract class AThread : IThread
	{
		private string									_threadName;
		private bool									_startThread;
		/// <summary>
		/// Left unset, this holds the enum's zero value, ThreadPriority.Lowest. It is read only in
		/// start, so setThreadPriority must come first.
		/// </summary>
		private System.Threading.ThreadPriority			threadPriority;

		#region abstract method
		protected abstract void performThreadAction();
		#endregion


		#region constructor
		public AThread(string threadName, bool startThread)
		{
			_threadName = threadName;
			_startThread = startThread;
		}

		public AThread(string threadName) : this(threadName, true)
		{
		}
		#endregion

		#region Interface method
		public void setThreadPriority(ThreadPriority threadPriority)
		{
			this.threadPriority = threadPriority;
		}

		public void start()
		{
			if(_startThread)
			{
				ThreadStart threadStart = new ThreadStart(performAction);
				Thread thread = new Thread(threadStart);
				thread.Priority = threadPriority;
				thread.Name = _threadName;
				thread.Start();
				// Yields the rest of the caller's time slice so the new thread can begin.
				Thread.Sleep(0);
			}
			else
				performAction();
		}
		#endregion

		#region other method
		protected void performAction()
		{
			performThreadAction();
			System.GC.Collect();
		}
		#endregion

	}
}
