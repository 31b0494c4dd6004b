/*
 * Extends PartnerModel with a User type that adds an is_partner flag and a comma-separated text
 * form, plus calls that fetch one partner or a teaser list of users. MakeUserMap chains the steps:
 * clear the partner map, fetch the partner, copy its fields into a new UserDataModel published as
 * GameModels.partner_user, load that partner's shippings, set the area id, then call the caller
 * back. Callbacks receive the result in an object array on success, or the raw response hashtable
 * on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ICallable = Boo.Lang.ICallable;
using Hash = Boo.Lang.Hash;

[Serializable]
public class UserModel : PartnerModel
{
	[Serializable]
	public class User : PartnerModel.Partner
	{
		public bool is_partner;
		
		public User(Hashtable data) : base (data)
		{
			this.is_partner = JSonUtil.GetValue<bool> (data, "is_partner");
		}
		
		/// <summary>
		/// Skips reading is_partner, which stays false; the bool parameter is not read.
		/// </summary>
		public User(Hashtable data, bool need_is_partner) : base (data)
		{
			
		}
		
		/// <summary>
		/// Paired with the User(string) constructor: the field order here must match the indexes it
		/// parses.
		/// </summary>
		public override string ToString ()
		{
			return 
				id +"," +
				name +"," +
				image +"," +
				is_partner +"," +
				level +"," +
				credit;
			
		}
		
		/// <summary>
		/// For example, "u1,name,img,True,3,120" sets id "u1", is_partner true, level 3 and credit
		/// 120; bool.Parse accepts the "True" or "False" that bool.ToString writes.
		/// </summary>
		public User (string s)
		{
			var fields = s.Split (',');
			id = fields[0];
			name = fields[1];
			image = fields[2];
			is_partner = bool.Parse(fields[3]);
			level = int.Parse(fields[4]);
			credit = int.Parse(fields[5]);
		}
	}

	public virtual void MakeUserMap (User _partner, ICallable callback)
	{		
		DestroyPartnerMap();
		
		var tmp_partner_user = new UserDataModel ();
		
		// If the request fails, CallGet passes the raw Hashtable instead of a User; then no map is
		// made.
		this.CallGet (_partner.id, new CallableAction<object>(delegate(object res) {
			User partner = res as User;
			if (partner == null) return;
			tmp_partner_user.UserId (partner.id);
			tmp_partner_user.Name(partner.name);
			tmp_partner_user.Image(partner.image);
			tmp_partner_user.Level(partner.level);
			tmp_partner_user.Credit(partner.credit);
			// The flag comes from the caller's _partner, because CallGet builds its User without
			// reading is_partner.
			tmp_partner_user.SetPartner(_partner.is_partner);
			// Stores cheers already used today; for example, a daily maximum of 5 with 2 remaining
			// stores 3.
			GameModels.user.CheerCount(Globals.MaxCheerEachDay - partner.remaining_cheer_count);
			tmp_partner_user.OpenedAreas(partner.opened_areas);
			
			Debug.LogWarning("CheerCount:" + GameModels.user.CheerCount());

			GameModels.partner_user = tmp_partner_user;
			Debug.LogWarning("partner_user:" + GameModels.partner_user);

			// The caller's callback runs only after the partner's shipping list returns, and never
			// when CallGet fails.
			GameModels.shipping.CallPartnerList (partner.id, new CallableAction<Hashtable>(delegate(Hashtable data) {
				int areaId = GetShippingAreaID(GameModels.partner_user.Shippings());
				AreaDataModel.SetAreaID(areaId);
				callback.Call (new object[0]);
			}));
		}));
	}
	
	public override void CallGet (string partner_id, ICallable callback)
	{
		this.CallApi ("partner/get", 
		new Hash {
					{"partner",partner_id}
				},
			 delegate(Hashtable data) {
				// The loading shield is turned off on both success and failure.
				LoadingShield.Off();
					if (ServerModel.CheckStatus (data)) {
						var p = new User (data, false);
						callback.Call (new object[] { p });
					} else {
						callback.Call (new object[] { data });
					}
				}				
		);       
	}

	public virtual void CallList (int max, ICallable callback)
	{
		this.CallApi ("user/teaser_list", new Hash{{"max",max}}, delegate(Hashtable data) {
			LogUtil.LogA("custom log", data);
			LoadingShield.Off();
			if (ServerModel.CheckStatus (data)) {
				int count = JSonUtil.GetIntValue (data, "count");
				var usersData = data["users"] as ArrayList;
				List<User> users = new List<User> ();
				for (int i = 0; i < usersData.Count; i++) {
					var user = new User (usersData [i] as Hashtable);
					users.Add (user);
				}
				// Success passes two arguments (count and users), failure passes one (the raw
				// data), so callers must tell them apart by argument count or type.
				callback.Call (new object[] { count, users });
			} else {
				callback.Call (new object[] { data });
			}
		});
	}

	public override void Main ()
	{
	}
}
