using System;
using System.Collections.Generic;

/// <summary>
/// An action waiting in a TimedActionTokenKeeper for its time. Cancelling stops it; after it has
/// run, cancelling does nothing.
/// </summary>
public class TimedActionToken
{
	internal TimedActionTokenKeeper keeper;
	internal readonly object time;
	internal readonly Action action;

	internal TimedActionToken(TimedActionTokenKeeper keeper, object time, Action action)
	{
		this.keeper = keeper;
		this.time = time;
		this.action = action;
	}

	public void Do_Cancel()
	{
		if (keeper == null) return;

		TimedActionTokenKeeper cancelFrom = keeper;
		keeper = null;
		cancelFrom.do_Remove(this);
	}

	public static void Do_Cancel(ref TimedActionToken token)
	{
		token?.Do_Cancel();
		token = null;
	}
}

/// <summary>
/// Runs each action once the clock passed to Do_CheckTriggers reaches its time. The time is any
/// comparable value (the game clock); the owner calls Do_CheckTriggers on each tick. Both types are in
/// the global namespace: game files name them without importing MHUtils.
/// </summary>
public class TimedActionTokenKeeper
{
	private List<TimedActionToken> tokens = new List<TimedActionToken>();

	public TimedActionToken Get_TimedAction<TTime>(TTime time, Action action) where TTime : IComparable<TTime>
	{
		TimedActionToken token = new TimedActionToken(this, time, action);
		tokens.Add(token);
		return token;
	}

	/// <summary>
	/// Runs, in the order they were set, the actions whose time is at or before currentTime. An
	/// action set while these run waits for the next check.
	/// </summary>
	public void Do_CheckTriggers<TTime>(TTime currentTime) where TTime : IComparable<TTime>
	{
		List<TimedActionToken> due = tokens.FindAll(token => token.time is TTime time && currentTime.CompareTo(time) >= 0);

		for (int i = 0; i < due.Count; i++)
		{
			tokens.Remove(due[i]);
			due[i].keeper = null;
		}
		for (int i = 0; i < due.Count; i++)
		{
			due[i].action?.Invoke();
		}
	}

	internal void do_Remove(TimedActionToken token)
	{
		tokens.Remove(token);
	}
}
