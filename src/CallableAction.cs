using System;
using Boo.Lang;

// 型付きコールバックをICallableとして渡すためのアダプタ
public class CallableAction<T> : ICallable
{
    private readonly Action<T> action;

    public CallableAction(Action<T> action)
    {
        this.action = action;
    }

    /// <summary>
    /// Only the first argument is used and cast to T; an empty array or a value of another type
    /// throws here.
    /// </summary>
    public object Call(object[] args)
    {
        action((T)args[0]);
        return null;
    }
}

/// <summary>
/// Two-argument form: a model that calls back with fewer arguments, or with a value of another
/// type, passes default values.
/// </summary>
public class CallableAction<T1, T2> : Boo.Lang.ICallable
{
	private readonly Action<T1, T2> action;

	public CallableAction(Action<T1, T2> action){
		this.action = action;
	}

	public object Call(object[] args){
		action(args.Length > 0 && args[0] is T1 ? (T1)args[0] : default(T1), args.Length > 1 && args[1] is T2 ? (T2)args[1] : default(T2));
		return null;
	}
}
