// Stands in for ufcpp's IteratorTasks library (Task, Task<T>, CancellationTokenSource): a task is an IEnumerator that a coroutine runs.
using System;
using System.Collections;

namespace IteratorTasks
{
	public class CancellationTokenSource
	{
		public bool IsCancellationRequested { get; private set; }

		public void Cancel() { IsCancellationRequested = true; }
	}

	public class Task : IEnumerator
	{
		protected Func<IEnumerator> start;
		IEnumerator routine;
		object current;
		bool done;
		Action<Task> completed;

		public Exception Error { get; private set; }
		public bool IsCanceled { get; private set; }
		public CancellationTokenSource Cancellation { get; set; }

		protected Task() { }

		// Steps the routine; what it yields (WWW, nested IEnumerators...) goes to the coroutine runner as Current.
		public bool MoveNext()
		{
			if (done) return false;
			if (Cancellation != null && Cancellation.IsCancellationRequested)
			{
				IsCanceled = true;
				Complete();
				return false;
			}
			try
			{
				if (routine == null) routine = start();
				if (routine.MoveNext()) { current = routine.Current; return true; }
			}
			catch (Exception e)
			{
				Error = e;
			}
			Complete();
			return false;
		}

		public object Current { get { return current; } }

		public void Reset() { throw new NotSupportedException(); }

		void Complete()
		{
			done = true;
			current = null;
			Action<Task> a = completed;
			completed = null;
			if (a != null) a(this);
		}

		public Task OnComplete(Action<Task> a)
		{
			if (done) a(this);
			else completed += a;
			return this;
		}

		// Runs the tasks one after another within one coroutine; ends when all have ended.
		public static Task WhenAll(params Task[] tasks) { return new Task { start = () => All(tasks) }; }

		static IEnumerator All(Task[] tasks)
		{
			foreach (Task t in tasks) yield return t;
		}
	}

	public class Task<T> : Task
	{
		public T Result { get; private set; }

		public Task(Func<Action<T>, IEnumerator> routine)
		{
			start = () => routine(r => Result = r);
		}

		public Task<T> OnComplete(Action<Task<T>> a)
		{
			base.OnComplete(t => a(this));
			return this;
		}
	}
}
