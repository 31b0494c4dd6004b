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
