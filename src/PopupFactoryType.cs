/// <summary>
/// Popup kinds asked of PopupFactory.MakePopup.
/// </summary>
public enum PopupFactoryType
{
	TRANSPORTING,
	TEAM_FRIEND_TRANSPORTING
}
