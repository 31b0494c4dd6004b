/// <summary>
/// Redeems a user collection on the server and hands the raw reply to the callback, whether or not
/// the status check passes.
/// </summary>
[System.Serializable]
public class CollectionModel : ServerModel
{
    public CollectionModel()
    {
    }

    /// <summary>
    /// The identifier is sent unchanged as "user_collection"; no local check is made on it.
    /// </summary>
    public virtual void CallRedeem (string user_collection, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("user_collection", user_collection);
        base.CallApi("collection/redeem", t_params, new GameServer.MyDelegateMethod(new CollectionModel.RedeemHandler(new CollectionModel.RedeemState(callback)).Invoke));
        return;
    }

    public virtual void Main ()
    {
        return;
    }

    [System.Serializable]
    internal class RedeemHandler
    {
        internal CollectionModel.RedeemState state;
        public RedeemHandler (CollectionModel.RedeemState state) : base()
        {
            this.state = state;
            return;
        }

        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            // The result is not used, so failed replies also reach the callback and must be
            // detected from data.
            ServerModel.CheckStatus(data);
            this.state.callback.Call(new object[]{data});
        }

    }

    [System.Serializable]
    internal class RedeemState
    {
        internal Boo.Lang.ICallable callback;
        public RedeemState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

}
