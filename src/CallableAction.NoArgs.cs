/*
 * Adapts a parameterless Action to ICallable: Call ignores its arguments and returns null.
 */
using System;

public class CallableAction : Boo.Lang.ICallable
{
	private Action action;
	
	public CallableAction(Action action) {
		this.action = action;
	}
	
	public object Call(object[] args) {
		action();
		return null;
	}
}
