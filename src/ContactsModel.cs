/// <summary>
/// Fetches the friend list. On a successful status the reply is kept on the model before being
/// passed to the callback; a failed reply reaches neither.
/// </summary>
[System.Serializable]
public class ContactsModel : ServerModel
{
    /// <summary>
    /// Holds the latest successful contacts/friends reply. It stays null until one arrives, and
    /// each later success replaces it.
    /// </summary>
    private System.Collections.Hashtable data_friends;

    public ContactsModel()
    {
    }

    public virtual void CallFriends (Boo.Lang.ICallable callback)
    {
        base.CallApi("contacts/friends", null, new GameServer.MyDelegateMethod(new ContactsModel.FriendsHandler(new ContactsModel.FriendsState(callback), this).Invoke));
        return;
    }

    public virtual void Main ()
    {
        return;
    }

    [System.Serializable]
    internal class FriendsHandler
    {
        internal ContactsModel.FriendsState state;
        internal ContactsModel owner;
        /// <summary>
        /// Takes the owning model so that Invoke can write to its private cache.
        /// </summary>
        public FriendsHandler (ContactsModel.FriendsState state, ContactsModel owner) : base()
        {
            this.state = state;
            this.owner = owner;
            return;
        }

        public void Invoke (System.Collections.Hashtable data)
        {
            LoadingShield.Off();
            if (ServerModel.CheckStatus(data))
            {
                // Cached before the callback runs, so code run by the callback sees the new data.
                this.owner.data_friends = data;
                this.state.callback.Call(new object[]{data});
            }
        }

    }

    [System.Serializable]
    internal class FriendsState
    {
        internal Boo.Lang.ICallable callback;
        public FriendsState (Boo.Lang.ICallable callback) : base()
        {
            this.callback = callback;
            return;
        }

    }

}
