/*
 * Shares static data about friends: the Teasers list, an online-first order for partners by name,
 * and marking partners online when their id is in that list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapGlobalController {
	
	public static float UPDATE_TEASER_TIME = 300;
	
	public static float CurrentTime = -UPDATE_TEASER_TIME;
	
	
	public virtual void  Main ( ){}
	
	public static  List<UserModel.User>  Teasers ; // all of friends
	
	/// <summary>
	/// Online partners come first, then names in case-insensitive order. The method never sets a
	/// partner offline.
	/// </summary>
	public static  int  alphabetical ( PartnerModel.Partner a , PartnerModel.Partner b  ) {
		if ( a.online && !b.online )  return -1;
		if ( !a.online && b.online )  return 1;
		return string.Compare( a.name , b.name , true );
	}
	
	public static  bool  CheckOnline ( string pid  ) {
		var length = Teasers.Count;
		for (var i=0; i<length; i++) {
			UserModel.User item = Teasers[i];
			if ( pid == item.id  ) return true;
		}
		return false;
	}
	/// <summary>
	/// Marks a partner online when its id is found in Teasers, which must be set beforehand.
	/// </summary>
	public static  void  CheckOnline ( List<PartnerModel.Partner>  partners  ) {
		foreach (PartnerModel.Partner prtnr in partners) {
			if ( CheckOnline(prtnr.id) ) prtnr.online = true;
		}
	}
	
}
