/*
 * Gives each social network a model that shares one set of server calls from SNSBaseModel. Each
 * subclass constructor fills the endpoint paths and the invite parameter key, so connect,
 * disconnect, friends and invite requests go to that network's URLs. Friends are fetched a page at
 * a time; each successful page is cached by its page number. Every subclass nests an interface
 * with the callbacks its delegate implements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hash = Boo.Lang.Hash;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class FacebookModel : SNSBaseModel
{
/// <summary>
/// Points the shared calls at the facebook endpoints; invites send the friend id under facebook_id.
/// </summary>
public FacebookModel()
{
url_connect = "facebook/connect";
url_disconnect = "facebook/disconnect";
url_friends = "facebook/friends";
url_invite = "facebook/invite";
delegate_connect = "OnFacebookConnect";
delegate_disconnect = "OnFacebookDisconnect";
delegate_friends = "OnFacebookFriends";
delegate_invite = "OnFacebookInvite";
invite_param_name = "facebook_id";
}
/// <summary>
/// Connect, disconnect and invite report success as a bool; friends arrive as an ArrayList.
/// </summary>
public interface IFacebookModelDelegate
{
void OnFacebookConnect(bool is_success);

void OnFacebookDisconnect(bool is_success);

void OnFacebookFriends(ArrayList friends);

void OnFacebookInvite(bool is_success);
}
public override void Main()
{
}
}
[Serializable]
public class GameCenterModel : SNSBaseModel
{
/// <summary>
/// Points the shared calls at the gamecenter endpoints; invites send the friend id under
/// gamecenter_id.
/// </summary>
public GameCenterModel()
{
url_connect = "gamecenter/connect";
url_disconnect = "gamecenter/disconnect";
url_friends = "gamecenter/friends";
url_invite = "gamecenter/invite";
delegate_connect = "OnGameCenterConnect";
delegate_disconnect = "OnGameCenterDisconnect";
delegate_friends = "OnGameCenterFriends";
delegate_invite = "OnGameCenterInvite";
invite_param_name = "gamecenter_id";
}
public interface IGameCenterModelDelegate
{
void OnGameCenterConnect(bool is_success);

void OnGameCenterDisconnect(bool is_success);

void OnGameCenterFriends(ArrayList friends);

void OnGameCenterInvite(bool is_success);
}
public override void Main()
{
}
}
[Serializable]
public class OpenFeintModel : SNSBaseModel
{
/// <summary>
/// Points the shared calls at the openfeint endpoints; invites send the friend id under
/// openfeint_id.
/// </summary>
public OpenFeintModel()
{
url_connect = "openfeint/connect";
url_disconnect = "openfeint/disconnect";
url_friends = "openfeint/friends";
url_invite = "openfeint/invite";
delegate_connect = "OnOpenfeintConnect";
delegate_disconnect = "OnOpenfeintDisconnect";
delegate_friends = "OnOpenfeintFriends";
delegate_invite = "OnOpenfeintInvite";
invite_param_name = "openfeint_id";
}
public interface IOpenFeintModelDelegate
{
void OnOpenfeintConnect(bool is_success);

void OnOpenfeintDisconnect(bool is_success);

void OnOpenfeintFriends(ArrayList friends);

void OnOpenfeintInvite(bool is_success);
}
public override void Main()
{
}
}
/// <summary>
/// Subclasses set the url_* fields and invite_param_name before any Call method runs, since each
/// request takes its path and key from them.
/// </summary>
[Serializable]
public class SNSBaseModel : ServerModel
{
protected string url_connect;

protected string url_disconnect;

protected string url_friends;

protected string url_invite;

protected string delegate_connect;

protected string delegate_disconnect;

protected string delegate_friends;

protected string delegate_invite;

protected string invite_param_name;

/// <summary>
/// Friend pages keyed by page number; created on the first successful friends response.
/// </summary>
protected Hashtable cache_friends;

/// <summary>
/// Holds the friends list from the most recent successful response.
/// </summary>
protected ArrayList current_friends;

/// <summary>
/// Page number of the last CallFriends request, read back by its response handler to key the cache.
/// </summary>
protected int tmp_request_page;

/// <summary>
/// The callback receives the raw response whether or not CheckStatus passes.
/// </summary>
public virtual void CallConnect(ICallable callback)
{
CallApi(url_connect, null, delegate(Hashtable data)
{
LoadingShield.Off();
bool is_success = CheckStatus(data);
callback.Call(new object[] { data });
});
}

public virtual void CallDisconnect(ICallable callback)
{
CallApi(url_disconnect, null, delegate(Hashtable data)
{
LoadingShield.Off();
bool is_success = CheckStatus(data);
callback.Call(new object[] { data });
});
}

/// <summary>
/// Requests one page of count friends; e.g. count 20, page 2 stores the returned list under key 2
/// in cache_friends, replacing any earlier entry for that page.
/// </summary>
public virtual void CallFriends(int count, int page, ICallable callback)
{
tmp_request_page = page;
Hashtable reqData = new Hash();
reqData.Add("count", count);
reqData.Add("page", page);
CallApi(url_friends, reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
current_friends = data["friends"] as ArrayList;
if (cache_friends == null)
{
cache_friends = new Hashtable();
}
cache_friends[tmp_request_page] = current_friends;
callback.Call(new object[] { data });
}
});
}

/// <summary>
/// The friend id goes under the subclass's invite_param_name, e.g. twitter_id for TwitterModel; the
/// callback gets the raw response in either outcome.
/// </summary>
public virtual void CallInvite(int friend_id, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add(invite_param_name, friend_id);
CallApi(url_invite, reqData, delegate(Hashtable data)
{
LoadingShield.Off();
bool is_success = CheckStatus(data);
callback.Call(new object[] { data });
});
}
public virtual void Main()
{
}
}
[Serializable]
public class TwitterModel : SNSBaseModel
{
/// <summary>
/// Points the shared calls at the twitter endpoints; invites send the friend id under twitter_id.
/// </summary>
public TwitterModel()
{
url_connect = "twitter/connect";
url_disconnect = "twitter/disconnect";
url_friends = "twitter/friends";
url_invite = "twitter/invite";
delegate_connect = "OnTwitterConnect";
delegate_disconnect = "OnTwitterDisconnect";
delegate_friends = "OnTwitterFriends";
delegate_invite = "OnTwitterInvite";
invite_param_name = "twitter_id";
}
public interface ITwitterModelDelegate
{
void OnTwitterConnect(bool is_success);

void OnTwitterDisconnect(bool is_success);

void OnTwitterFriends(ArrayList friends);

void OnTwitterInvite(bool is_success);
}
public override void Main()
{
}
}
