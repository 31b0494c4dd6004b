/*
 * Holds one shared instance of each game model in static fields, so any script reads and updates
 * the same user, master and feature data through this class. The instances are created before the
 * class is first used.
 */
using UnityEngine;
using System;

[Serializable]
public class GameModels {
	
	/// <summary>
	/// Sent as the app version when asking for a socket server, and compared with the stored value
	/// to decide whether cached master data is dropped.
	/// </summary>
	public static string api_version  = "1.3.0";

	public static MasterDataModel master = new MasterDataModel();
	public static UserDataModel user = new UserDataModel();
	public static AreaDataModel area_data = new AreaDataModel();
	public static InitModel init = new InitModel ();
	public static AreaModel area = new AreaModel();
	public static AuthModel auth =new AuthModel();
	public static CargoModel cargo = new CargoModel();
	public static CompanyModel company = new CompanyModel ();
	public static ContinentModel continent = new ContinentModel ();
	public static DecorationModel decoration = new DecorationModel ();
	public static GiftModel gift = new GiftModel ();
	public static PartnerModel partner = new PartnerModel ();
	public static QuestModel quest = new QuestModel ();
	public static RelayModel relay = new RelayModel ();
	public static RouteModel route = new RouteModel ();
	public static ShippingModel shipping = new ShippingModel ();
	public static SpotModel spot = new SpotModel ();
	public static TitleModel title = new TitleModel ();
	public static UserSettingModel user_setting = new UserSettingModel ();
	public static VehicleModel vehicle = new VehicleModel ();
	public static UserModel teaser_user = new UserModel();

    /// <summary>
    /// Null while the player views their own map; IsPartnerMap reports true once it is set.
    /// </summary>
    public static UserDataModel partner_user = null;

	public static void Initialize () {
	}

	public static void Clear () {
	}
	
	public static bool IsPartnerMap () {
		return (partner_user != null);
	}
}
