// Stand-in for the foundation library's progress monitors and background operation runner.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace com.ibm.team.foundation.core.operationrunner
{
	public interface IProgressMonitor
	{
		bool IsCanceled { get; }
		void BeginTask(string name, int totalWork);
		void Worked(int work);
		void Done();
	}

	// The monitor that a runner hands to its operation.
	public interface IProgressViewer : IProgressMonitor
	{
	}

	public class HiddenProgressViewer : IProgressViewer
	{
		public bool IsCanceled
		{
			get { return false; }
		}

		public void BeginTask(string name, int totalWork)
		{
		}

		public void Worked(int work)
		{
		}

		public void Done()
		{
		}
	}

	// Passes its share of the parent's work, ticks in all, to the parent as its own work goes on.
	public class SubProgressMonitor : IProgressMonitor
	{
		private readonly IProgressMonitor parent;
		private readonly int ticks;
		private int totalWork;
		private int worked;
		private int passed;

		public SubProgressMonitor(IProgressMonitor parent, int ticks)
		{
			this.parent = parent;
			this.ticks = ticks;
		}

		public bool IsCanceled
		{
			get { return parent.IsCanceled; }
		}

		public void BeginTask(string name, int totalWork)
		{
			this.totalWork = totalWork;
		}

		public void Worked(int work)
		{
			worked = Math.Min(worked + work, totalWork);
			Pass(totalWork > 0 ? ticks * worked / totalWork : 0);
		}

		public void Done()
		{
			Pass(ticks);
		}

		private void Pass(int share)
		{
			if (share > passed)
			{
				parent.Worked(share - passed);
				passed = share;
			}
		}
	}

	public static class ProgressMonitorUtil
	{
		public static IProgressMonitor BeginWork(IProgressMonitor monitor, string name, int totalWork)
		{
			if (monitor == null)
			{
				monitor = new HiddenProgressViewer();
			}
			monitor.BeginTask(name, totalWork);
			return monitor;
		}

		public static void CheckCancel(IProgressMonitor monitor)
		{
			if (monitor != null && monitor.IsCanceled)
			{
				throw new OperationCanceledException();
			}
		}
	}

	public class OperationRunner<TArg, TResult>
	{
		public delegate TResult RunWithProgress(TArg arg, IProgressMonitor monitor);
		public delegate void RunCompleted(TArg arg, object result, bool cancelled, Exception error);

		private readonly IProgressViewer viewer;

		public OperationRunner(IProgressViewer viewer)
		{
			this.viewer = viewer;
		}

		// Runs the operation off the calling thread, then reports on the caller's synchronization
		// context.
		public void Run(RunWithProgress operation, TArg arg, RunCompleted completed)
		{
			SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
			Task.Run(() =>
			{
				object result = null;
				bool cancelled = false;
				Exception error = null;
				try
				{
					result = operation(arg, viewer);
				}
				catch (OperationCanceledException)
				{
					cancelled = true;
				}
				catch (Exception e)
				{
					error = e;
				}
				context.Post(state => completed(arg, result, cancelled, error), null);
			});
		}
	}
}
