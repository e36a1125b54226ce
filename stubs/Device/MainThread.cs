// Stands in for the phone: its main thread, one queue that all app-side work runs on, and the wait until the app has settled.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Phone
{
	sealed class MainThread : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
	{
		readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly int _threadId = Environment.CurrentManagedThreadId;
		int _requests;

		public MainThread()
		{
			SetSynchronizationContext(this);
			DiagnosticListener.AllListeners.Subscribe(this);
		}

		public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

		/// <summary>From another thread: posts and waits.</summary>
		public override void Send(SendOrPostCallback d, object state)
		{
			if (Environment.CurrentManagedThreadId == _threadId)
			{
				d(state);
				return;
			}
			var done = new TaskCompletionSource();
			Post(_ =>
			{
				try { d(state); done.SetResult(); }
				catch (Exception e) { done.SetException(e); }
			}, null);
			done.Task.Wait();
		}

		public override SynchronizationContext CreateCopy() => this;

		/// <summary>Runs app-side work; what escapes it is shown as a crash line and the phone goes on.</summary>
		public static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.WriteLine($"! crash: {e.GetType().Name}: {e.Message}");
				Console.Error.WriteLine(e);
			}
		}

		bool RunNext(int waitMilliseconds)
		{
			if (!_queue.TryTake(out var item, waitMilliseconds))
				return false;
			Run(() => item.Callback(item.State));
			return true;
		}

		/// <summary>
		/// Runs the queue until it stays empty for a short while with no HTTP request in flight and no
		/// thread-pool work pending or done meanwhile; the platform's update runs each time the queue
		/// has drained. At most 15 s.
		/// </summary>
		public void Settle(Action update)
		{
			var limit = Stopwatch.StartNew();
			while (limit.Elapsed < TimeSpan.FromSeconds(15))
			{
				while (RunNext(0))
				{
				}
				Run(update);
				var busy = Volatile.Read(ref _requests) > 0 || ThreadPool.PendingWorkItemCount > 0;
				var done = ThreadPool.CompletedWorkItemCount;
				if (!RunNext(busy ? 50 : 200) && !busy && done == ThreadPool.CompletedWorkItemCount)
					return;
			}
			Console.WriteLine("! the app did not settle within 15 s");
		}

		// HTTP requests in flight, counted from the HTTP handler's diagnostic events.
		void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
		{
			if (listener.Name == "HttpHandlerDiagnosticListener")
				listener.Subscribe(this);
		}

		void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
		{
			if (e.Key == "System.Net.Http.Request")
				Interlocked.Increment(ref _requests);
			else if (e.Key == "System.Net.Http.Response")
				Interlocked.Decrement(ref _requests);
		}

		void IObserver<DiagnosticListener>.OnCompleted() { }
		void IObserver<DiagnosticListener>.OnError(Exception error) { }
		void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
		void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
	}
}
