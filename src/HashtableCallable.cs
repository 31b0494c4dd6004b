/*
 * Adapts an Action<Hashtable> to ICallable; Call passes the first argument as a Hashtable, or null
 * if it is absent or another type.
 */
using System;
using System.Collections;
using Boo.Lang;

public class HashtableCallable : ICallable
{
	private readonly Action<Hashtable> action;

	public HashtableCallable(Action<Hashtable> action)
	{
		this.action = action;
	}

	public object Call(object[] args)
	{
		Hashtable data = (args != null && args.Length > 0) ? args[0] as Hashtable : null;
		action(data);
		return null;
	}
}
