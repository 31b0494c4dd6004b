using System;
using Boo.Lang;

/// <summary>
/// Wraps a typed delegate as a Boo ICallable so callers can pass lambdas where an ICallable is
/// expected.
/// </summary>
public class CallableAction<T> : ICallable
{
	private readonly Action<T> action;

	public CallableAction(Action<T> action)
	{
		this.action = action;
	}

	public object Call(object[] args)
	{
		// Only the first argument is passed on; with no arguments the delegate gets default(T),
		// and a first argument of another type throws InvalidCastException.
		action(args != null && args.Length > 0 ? (T)args[0] : default(T));
		return null;
	}
}
