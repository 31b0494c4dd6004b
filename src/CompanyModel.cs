/// <summary>
/// Wraps the company endpoints: buying gas, the gas price list, recovery, status, and four debug
/// funding calls. Each Call method builds a parameter Hash when it needs one, pairs a new State
/// holding the caller's callback with a Handler, and passes the handler's Invoke as the response
/// delegate to CallApi or CallCacheOrApi. Every handler first turns off LoadingShield, may then
/// write values from the response into GameModels.user, and always calls the callback with the raw
/// response table. BuyGas and Recover write to the user only when CheckStatus passes, while the
/// debug handlers write whatever the response holds.
/// </summary>
[System.Serializable]
public class CompanyModel : ServerModel
{
    public CompanyModel()
    {
    }

    /// <summary>
    /// gas is the amount requested. The response carries the new gas and cash totals, not deltas.
    /// </summary>
    public virtual void CallBuyGas (int gas, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("gas", gas);
        // A fresh state and handler pair is built on every call, so each response reaches the
        // callback of the request that sent it, even when calls overlap.
        base.CallApi("company/buy_gas", t_params, new GameServer.MyDelegateMethod(new CompanyModel.BuyGasHandler(new CompanyModel.BuyGasState(callback)).Invoke));
        return;
    }

    /// <summary>
    /// ListGasHandler builds no SaleGas objects. The callback receives the raw response table, and
    /// its status makes no difference to what is passed.
    /// </summary>
    public virtual void CallListGas (Boo.Lang.ICallable callback)
    {
        // This is the only call here that goes through CallCacheOrApi, so the list may be served
        // from a cache rather than a fresh request.
        base.CallCacheOrApi("company/list_gas", null, new GameServer.MyDelegateMethod(new CompanyModel.ListGasHandler(new CompanyModel.ListGasState(callback)).Invoke));
        return;
    }

    public virtual void CallRecover (Boo.Lang.ICallable callback)
    {
        // No parameters are sent. Gas is the only user value the handler writes back.
        base.CallApi("company/recover", null, new GameServer.MyDelegateMethod(new CompanyModel.RecoverHandler(new CompanyModel.RecoverState(callback)).Invoke));
        return;
    }

    public virtual void CallStatus (Boo.Lang.ICallable callback)
    {
        // Nothing from this response is written into the user state. It only reaches the callback.
        base.CallApi("company/status", null, new GameServer.MyDelegateMethod(new CompanyModel.StatusHandler(new CompanyModel.StatusState(callback)).Invoke));
        return;
    }

    /// <summary>
    /// The Debug_ calls below have handlers that skip CheckStatus and apply whatever the response
    /// holds.
    /// </summary>
    public virtual void Debug_CallFundCoin (int amount, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("amount", amount);
        // amount goes to the server as is. The client makes no check on sign or range.
        base.CallApi("company/fund_coin", t_params, new GameServer.MyDelegateMethod(new CompanyModel.FundCoinHandler(new CompanyModel.FundCoinState(callback)).Invoke));
        return;
    }

    public virtual void Debug_CallFundCash (int amount, Boo.Lang.ICallable callback)
    {
        Boo.Lang.Hash t_params = new Boo.Lang.Hash();
        t_params.Add("amount", amount);
        // The user's cash is then set from the "cash" value in the response, not from amount, so
        // the stored figure is whatever the server returns.
        base.CallApi("company/fund_cash", t_params, new GameServer.MyDelegateMethod(new CompanyModel.FundCashHandler(new CompanyModel.FundCashState(callback)).Invoke));
        return;
    }

    public virtual void Debug_CallGasReplenish (Boo.Lang.ICallable callback)
    {
        // No parameters are sent. The stored gas comes only from the response.
        base.CallApi("company/gas_replenish", null, new GameServer.MyDelegateMethod(new CompanyModel.GasReplenishHandler(new CompanyModel.GasReplenishState(callback)).Invoke));
        return;
    }

    public virtual void Debug_CallAddHelpTickets (Boo.Lang.ICallable callback)
    {
        // Same shape as the gas replenish call, with "help_tickets" read from the response
        // instead.
        base.CallApi("company/add_help_tickets", null, new GameServer.MyDelegateMethod(new CompanyModel.AddHelpTicketsHandler(new CompanyModel.AddHelpTicketsState(callback)).Invoke));
        return;
    }

    public virtual void Main ()
    {
        return;
    }

    /// <summary>
    /// One entry of the gas price list, pairing a gas amount with its cash price.
    /// </summary>
    [System.Serializable]
    public class SaleGas
    {
        public int gas;
        public int cash;

        /// <summary>
        /// Both fields are read with GetIntValue, so what a missing key yields is decided by
        /// JSonUtil, not by this constructor.
        /// </summary>
        public SaleGas(System.Collections.Hashtable data)
        {
            this.gas = JSonUtil.GetIntValue(data, "gas");
            this.cash = JSonUtil.GetIntValue(data, "cash");
            return;
        }

    }

    [System.Serializable]
    internal class BuyGasHandler
    {
        /// <summary>
        /// Holds the callback for the one request this handler answers.
        /// </summary>
        internal CompanyModel.BuyGasState state;
        public BuyGasHandler (CompanyModel.BuyGasState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Both branches call back with data. Only on success are the user's gas and cash
        /// overwritten with the values returned by the server.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            // This check alone decides whether gas and cash are written. The callback runs in both
            // branches.
            if (ServerModel.CheckStatus(data))
            {
                // The user is read once, so both writes land on the same object.
                UserDataModel user = GameModels.user;
                // Gas is set before cash. Both are absolute values taken from the response.
                user.Gas(JSonUtil.GetIntValue(data, "gas"));
                user.Cash(JSonUtil.GetIntValue(data, "cash"));
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                // The caller gets the failed response unchanged and must read its status to know
                // the purchase did not go through.
                this.state.callback.Call(new object[]{data});
            }
            return;
        }

    }

    /// <summary>
    /// Each State class here holds only the caller's callback and carries it from the Call method
    /// into its handler.
    /// </summary>
    [System.Serializable]
    internal class BuyGasState
    {
        internal Boo.Lang.ICallable callback;
        public BuyGasState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class ListGasHandler
    {
        internal CompanyModel.ListGasState state;
        public ListGasHandler (CompanyModel.ListGasState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Both branches are identical, so the status check has no effect on the callback.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            // CheckStatus still runs, so any side effects it has on failure happen before the
            // callback.
            if (ServerModel.CheckStatus(data))
            {
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                this.state.callback.Call(new object[]{data});
            }
            return;
        }

    }

    [System.Serializable]
    internal class ListGasState
    {
        internal Boo.Lang.ICallable callback;
        public ListGasState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class RecoverHandler
    {
        internal CompanyModel.RecoverState state;
        public RecoverHandler (CompanyModel.RecoverState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Only gas is refreshed on success. Cash is left untouched.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (ServerModel.CheckStatus(data))
            {
                // The response value is absolute and overwrites the stored gas.
                GameModels.user.Gas(JSonUtil.GetIntValue(data, "gas"));
                this.state.callback.Call(new object[]{data});
            }
            else
            {
                // On failure the stored gas stays as it was.
                this.state.callback.Call(new object[]{data});
            }
            return;
        }

    }

    [System.Serializable]
    internal class RecoverState
    {
        internal Boo.Lang.ICallable callback;
        public RecoverState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class StatusHandler
    {
        internal CompanyModel.StatusState state;
        public StatusHandler (CompanyModel.StatusState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// No status check is made. The raw response is always forwarded.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            // A failed status reaches the caller the same way as a success.
            this.state.callback.Call(new object[]{data});
        }

    }

    [System.Serializable]
    internal class StatusState
    {
        internal Boo.Lang.ICallable callback;
        public StatusState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class FundCoinHandler
    {
        internal CompanyModel.FundCoinState state;
        public FundCoinHandler (CompanyModel.FundCoinState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// The user's coin is set from the response with no status check. Whatever GetIntValue
        /// returns for a missing "coin" key is what gets stored.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            // With no status check, a failed response still overwrites the stored coin with
            // whatever this read returns.
            int coin = JSonUtil.GetIntValue(data, "coin");
            GameModels.user.Coin(coin);
            this.state.callback.Call(new object[]{data});
            return;
        }

    }

    [System.Serializable]
    internal class FundCoinState
    {
        internal Boo.Lang.ICallable callback;
        public FundCoinState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class FundCashHandler
    {
        internal CompanyModel.FundCashState state;
        public FundCashHandler (CompanyModel.FundCashState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Same pattern as FundCoin, applied to cash.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            int cash = JSonUtil.GetIntValue(data, "cash");
            // Cash is replaced before the callback, so the callback already sees the new value.
            GameModels.user.Cash(cash);
            this.state.callback.Call(new object[]{data});
            return;
        }

    }

    [System.Serializable]
    internal class FundCashState
    {
        internal Boo.Lang.ICallable callback;
        public FundCashState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class GasReplenishHandler
    {
        internal CompanyModel.GasReplenishState state;
        public GasReplenishHandler (CompanyModel.GasReplenishState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Same pattern as FundCoin, applied to gas.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            int gas = JSonUtil.GetIntValue(data, "gas");
            // As with coin, this write happens on any response, successful or not.
            GameModels.user.Gas(gas);
            this.state.callback.Call(new object[]{data});
            return;
        }

    }

    [System.Serializable]
    internal class GasReplenishState
    {
        internal Boo.Lang.ICallable callback;
        public GasReplenishState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

    [System.Serializable]
    internal class AddHelpTicketsHandler
    {
        internal CompanyModel.AddHelpTicketsState state;
        public AddHelpTicketsHandler (CompanyModel.AddHelpTicketsState state) : base()
        {
            this.state = state;
            return;
        }

        /// <summary>
        /// Same pattern as FundCoin, applied to help tickets.
        /// </summary>
        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            int help_tickets = JSonUtil.GetIntValue(data, "help_tickets");
            // Help tickets are overwritten before the callback runs.
            GameModels.user.HelpTickets(help_tickets);
            this.state.callback.Call(new object[]{data});
            return;
        }

    }

    [System.Serializable]
    internal class AddHelpTicketsState
    {
        internal Boo.Lang.ICallable callback;
        public AddHelpTicketsState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

}
