// Stand-in for Android's main thread (Android.OS.Looper) and Bundle: one queue of posted work
// that the phone program runs on its own thread until the app has settled.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
	public class Bundle { }

	public sealed class Looper
	{
		readonly object gate = new object();
		readonly List<(TimeSpan due, long order, Action work)> queue = new List<(TimeSpan, long, Action)>();
		readonly Stopwatch clock = Stopwatch.StartNew();
		readonly Thread thread = Thread.CurrentThread;
		// Awaits on the main thread come back through this context.
		readonly SynchronizationContext context;
		long posted;

		Looper() => context = new MainThreadContext(this);

		public static Looper MainLooper { get; private set; }

		/// <summary>Makes the calling thread the main thread, with an empty queue.</summary>
		public static Looper PrepareMainLooper() => MainLooper = new Looper();

		public bool IsCurrentThread => Thread.CurrentThread == thread;

		public void Post(Action work, TimeSpan delay = default)
		{
			lock (gate)
			{
				queue.Add((clock.Elapsed + delay, posted++, work));
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>
		/// Runs the posted work until none has come for <paramref name="quiet"/> and none waits, or
		/// until <paramref name="bound"/> has passed. An exception from the work is handed to
		/// <paramref name="crashed"/>, as Android reports an app's crash.
		/// </summary>
		public void RunUntilSettled(TimeSpan quiet, TimeSpan bound, Action<Exception> crashed)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try
			{
				var end = clock.Elapsed + bound;
				var lastWork = clock.Elapsed;
				while (clock.Elapsed < end)
				{
					Action next = null;
					lock (gate)
					{
						var now = clock.Elapsed;
						int first = -1;
						for (int i = 0; i < queue.Count; i++)
							if (first < 0 || queue[i].due < queue[first].due || (queue[i].due == queue[first].due && queue[i].order < queue[first].order))
								first = i;
						if (first >= 0 && queue[first].due <= now)
						{
							next = queue[first].work;
							queue.RemoveAt(first);
						}
						else if (first < 0 && now - lastWork >= quiet)
							return;
						else
						{
							var wait = first >= 0 ? queue[first].due - now : quiet - (now - lastWork);
							Monitor.Wait(gate, wait < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : wait);
						}
					}
					if (next == null)
						continue;
					try { next(); }
					catch (Exception e) { crashed(e); }
					lastWork = clock.Elapsed;
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		sealed class MainThreadContext : SynchronizationContext
		{
			readonly Looper looper;

			public MainThreadContext(Looper looper) => this.looper = looper;

			public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state)
			{
				if (looper.IsCurrentThread)
					d(state);
				else
					throw new NotSupportedException("Send from another thread would wait on the main thread");
			}

			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
