/*
 * Dispatches HelpTicketSelectedEvent with true when the help ticket button is tapped.
 */
using UnityEngine;

public class MapQuestController : MonoBehaviour
{
	
	public virtual void HelpTicketButtonTap()
	{
		EventDispatcher.dispatchEvent<bool>("HelpTicketSelectedEvent", true);
	}

}
