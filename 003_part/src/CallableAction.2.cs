using System;

public class CallableAction<T> : Boo.Lang.ICallable
{
	private readonly Action<T> action;
	
	public CallableAction(Action<T> action){
		this.action = action;
	}
	
	public object Call(object[] args){
		// Only the first argument is used, and it must cast to T, otherwise the call throws.
		action((T)args[0]);
		return null;
	}
}
