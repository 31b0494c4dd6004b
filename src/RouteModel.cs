/*
 * Asks the server to search a route through the given spots for one vehicle master id; the
 * callback receives the raw response only when CheckStatus passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hash = Boo.Lang.Hash;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class RouteModel : ServerModel
{
public virtual void CallSearch(ArrayList spots, int vehicle_master_id, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add("spots", spots);
reqData.Add("vehicle", vehicle_master_id);
CallApi("route/search", reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
callback.Call(new object[] { data });
}
});
}
public virtual void Main()
{
}
}
