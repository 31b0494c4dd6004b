/// <summary>
/// Sends cash requests to the server and returns the raw reply hashtables to the caller's callback,
/// using the same state-and-handler wrapping for each request. Both handlers run CheckStatus and
/// then call back whatever it returned, so callers must inspect the reply themselves.
/// </summary>
[System.Serializable]
public class CashModel : ServerModel
{
    public CashModel()
    {
    }

    /// <summary>
    /// Sends the amount unchanged as the "amount" parameter; no range check is made on it here.
    /// </summary>
    public virtual void CallFund (int amount, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("amount", amount);
        base.CallApi("cash/fund", t_params, new GameServer.MyDelegateMethod(new CashModel.FundHandler(new CashModel.FundState(callback)).Invoke));
        return;
    }

    public virtual void CallInfo (Boo.Lang.ICallable callback)
    {
        base.CallApi("cash/info", null, new GameServer.MyDelegateMethod(new CashModel.InfoHandler(new CashModel.InfoState(callback)).Invoke));
        return;
    }

    public virtual void Main ()
    {
        return;
    }

    [System.Serializable]
    internal class FundHandler
    {
        internal CashModel.FundState state;
        public FundHandler (CashModel.FundState state) : base()
        {
            this.state = state;
            return;
        }

        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            // The status result is not used, so the callback below also runs when the check fails.
            ServerModel.CheckStatus(data);
            this.state.callback.Call(new object[]{data});
        }

    }

    [System.Serializable]
    internal class FundState
    {
        internal Boo.Lang.ICallable callback;
        public FundState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class InfoHandler
    {
        internal CashModel.InfoState state;
        public InfoHandler (CashModel.InfoState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Follows the same flow as FundHandler.Invoke: shield off, status check, then the callback
        /// with the full reply.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            ServerModel.CheckStatus(data);
            this.state.callback.Call(new object[]{data});
        }

    }

    [System.Serializable]
    internal class InfoState
    {
        internal Boo.Lang.ICallable callback;
        public InfoState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

}
