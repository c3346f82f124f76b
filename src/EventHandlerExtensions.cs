/*
 * Null-checked invoke helpers for EventHandler and Action delegates, so an event with no
 * subscribers can be raised without a NullReferenceException. Because the event is passed in as a
 * parameter, the check and the call use the same delegate even if the subscribers change in
 * between.
 */
using System;

public static class EventHandlerExtensions
{
	public static void SafeRaise(this EventHandler handler, object sender)
	{
		SafeRaise(handler, sender, EventArgs.Empty);
	}
	
	public static void SafeRaise(this EventHandler handler, object sender, EventArgs e)
	{
		if (handler != null) {
			handler.Invoke(sender, e);
		}
	}
	
	public static void SafeRaise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e) where TEventArgs : EventArgs
	{
		if (handler != null) {
			handler.Invoke(sender, e);
		}
	}

	public static void SafeRaise(this Action handler)
	{
		if (handler != null) {
			handler.Invoke();
		}
	}

	public static void SafeRaise<T>(this Action<T> handler, T arg)
	{
		if (handler != null) {
			handler.Invoke(arg);
		}
	}

	public static void SafeRaise<T1, T2>(this Action<T1, T2> handler, T1 arg1, T2 arg2)
	{
		if (handler != null) 
		{
			handler.Invoke(arg1, arg2);
		}
	}
}
