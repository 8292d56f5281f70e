// Stand-in for the MAUI platform (see README): the main thread. One loop runs every action the app
// posts (dispatcher, SynchronizationContext, timers, animation ticks), as a platform's UI thread does.
using System.Collections.Concurrent;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Dispatching;

namespace BotPlusHost;

public sealed class HiloPrincipal : SynchronizationContext, IDispatcher, IDispatcherProvider
{
	readonly BlockingCollection<Action> cola = new();
	Thread hilo;

	public bool IsDispatchRequired => Thread.CurrentThread != hilo;

	public IDispatcher GetForCurrentThread() => this;

	public bool Dispatch(Action action)
	{
		cola.Add(action);
		return true;
	}

	public bool DispatchDelayed(TimeSpan delay, Action action)
	{
		_ = Task.Delay(delay).ContinueWith(_ => Dispatch(action), TaskScheduler.Default);
		return true;
	}

	public IDispatcherTimer CreateTimer() => new Temporizador(this);

	public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

	public override void Send(SendOrPostCallback d, object state)
	{
		if (!IsDispatchRequired) { d(state); return; }
		var hecho = new ManualResetEventSlim();
		Dispatch(() => { try { d(state); } finally { hecho.Set(); } });
		hecho.Wait();
	}

	public override SynchronizationContext CreateCopy() => this;

	/// <summary>Runs the loop on the calling thread for ever; errors are printed and the loop goes on.</summary>
	public void Ejecuta(Action inicio)
	{
		hilo = Thread.CurrentThread;
		SetSynchronizationContext(this);
		Dispatch(inicio);
		foreach (var accion in cola.GetConsumingEnumerable())
		{
			try { accion(); }
			catch (Exception ex) { Console.WriteLine("ERROR: " + ex); }
		}
	}

	/// <summary>Runs func on the main loop and hands its result back to any thread.</summary>
	public Task<T> EnHilo<T>(Func<Task<T>> func)
	{
		var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
		Dispatch(async () =>
		{
			try { tcs.SetResult(await func()); }
			catch (Exception ex) { tcs.SetException(ex); }
		});
		return tcs.Task;
	}
}

sealed class Temporizador : IDispatcherTimer
{
	readonly HiloPrincipal hilo;
	Timer timer;

	public Temporizador(HiloPrincipal hilo) => this.hilo = hilo;

	public TimeSpan Interval { get; set; }
	public bool IsRepeating { get; set; } = true;
	public bool IsRunning => timer != null;
	public event EventHandler Tick;

	public void Start()
	{
		Stop();
		var periodo = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
		timer = new Timer(_ => hilo.Dispatch(() =>
		{
			if (timer == null) return;
			if (!IsRepeating) Stop();
			Tick?.Invoke(this, EventArgs.Empty);
		}), null, periodo, IsRepeating ? periodo : Timeout.InfiniteTimeSpan);
	}

	public void Stop()
	{
		timer?.Dispose();
		timer = null;
	}
}

/// <summary>Animation ticks on the main loop, so ProgressTo runs on one thread.</summary>
sealed class Reloj : ITicker
{
	readonly IDispatcherTimer timer;

	public Reloj(HiloPrincipal hilo)
	{
		timer = hilo.CreateTimer();
		timer.Interval = TimeSpan.FromMilliseconds(16);
		timer.Tick += (_, _) => Fire?.Invoke();
	}

	public bool IsRunning => timer.IsRunning;
	public bool SystemEnabled => true;
	public int MaxFps { get; set; } = 60;
	public Action Fire { get; set; }
	public void Start() => timer.Start();
	public void Stop() => timer.Stop();
}
