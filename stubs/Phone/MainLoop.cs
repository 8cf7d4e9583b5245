// Part of the stand-in phone: the phone's one main (UI) thread, a loop with a
// SynchronizationContext that runs posted work, timers and await continuations in order.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Phone
{
	public sealed class MainLoop : SynchronizationContext
	{
		readonly object gate = new object ();
		readonly PriorityQueue<(Action action, bool timer), (DateTime due, long order)> queue = new PriorityQueue<(Action, bool), (DateTime, long)> ();
		readonly Thread thread;
		long order;
		bool stopped;

		/// <summary>Runs after each piece of work, as a renderer would look at the pages.</summary>
		public Action AfterWork;

		public DateTime LastWork { get; private set; } = DateTime.UtcNow;

		public MainLoop ()
		{
			thread = new Thread (Run) { IsBackground = true, Name = "main" };
			thread.Start ();
		}

		public bool IsMainThread => Thread.CurrentThread == thread;

		public override void Post (SendOrPostCallback d, object state) => Enqueue (TimeSpan.Zero, () => d (state), false);

		public override void Send (SendOrPostCallback d, object state) => Invoke (() => { d (state); return true; });

		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			Enqueue (interval, () => {
				if (callback ())
					StartTimer (interval, callback);
			}, true);
		}

		void Enqueue (TimeSpan delay, Action action, bool timer)
		{
			lock (gate) {
				queue.Enqueue ((action, timer), (DateTime.UtcNow + delay, order++));
				Monitor.PulseAll (gate);
			}
		}

		/// <summary>Runs the function on the main thread and waits for its result.</summary>
		public T Invoke<T> (Func<T> function)
		{
			if (IsMainThread)
				return function ();
			var result = new TaskCompletionSource<T> ();
			Post (_ => {
				try {
					result.SetResult (function ());
				} catch (Exception ex) {
					result.SetException (ex);
				}
			}, null);
			return result.Task.GetAwaiter ().GetResult ();
		}

		/// <summary>Waits until no work but timers has run for the quiet time, at most max.</summary>
		public void Settle (TimeSpan quiet, TimeSpan max)
		{
			var end = DateTime.UtcNow + max;
			while (DateTime.UtcNow < end && DateTime.UtcNow - LastWork < quiet)
				Thread.Sleep (50);
		}

		public void Stop ()
		{
			lock (gate) {
				stopped = true;
				Monitor.PulseAll (gate);
			}
		}

		void Run ()
		{
			SetSynchronizationContext (this);
			while (true) {
				(Action action, bool timer) work;
				lock (gate) {
					while (true) {
						if (stopped)
							return;
						if (queue.TryPeek (out work, out var key)) {
							var wait = key.due - DateTime.UtcNow;
							if (wait <= TimeSpan.Zero) {
								queue.Dequeue ();
								break;
							}
							Monitor.Wait (gate, wait);
						} else {
							Monitor.Wait (gate);
						}
					}
				}
				try {
					work.action ();
					AfterWork?.Invoke ();
				} catch (Exception ex) {
					DeviceServices.Print ("[crash] unhandled exception on the main thread: " + ex);
				}
				if (!work.timer)
					LastWork = DateTime.UtcNow;
			}
		}
	}
}
