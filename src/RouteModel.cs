using System;
using System.Collections;
using System.Collections.Generic;
using Hash = Boo.Lang.Hash;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class RouteModel : ServerModel
{
/// <summary>
/// Asks the server for a delivery route through the given spots for one vehicle master id. The
/// callback receives the raw reply only when the status check passes.
/// </summary>
public virtual void CallSearch(ArrayList spots, int vehicle_master_id, ICallable callback)
{
Hashtable haship;
haship = new Hash();
((IDictionary)haship).Add("spots", spots);
((IDictionary)haship).Add("vehicle", vehicle_master_id);
CallApi("route/search", haship, delegate(Hashtable data)
{
Hashtable ht;
ht = data;
LoadingShield.Off();
if (CheckStatus(ht))
{
Hashtable none;
none = ht;
callback.Call(new object[] { ht });
}
});
}
public virtual void Main()
{
}
}
