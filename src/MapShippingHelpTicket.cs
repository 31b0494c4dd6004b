/*
 * Plays the help ticket button animation at start, but only after the shipping tutorial is
 * finished.
 */
using System;
using UnityEngine;

[Serializable]
public class MapShippingHelpTicket : MonoBehaviour
{
	public MapShippingHelpTicket()
	{
	}

	public virtual void Start()
	{
		if (TutorialController.FinishCheck("TutorialShipping"))
		{
			AnimeUtil.Play(gameObject, "HelpTicketButtonAnime");
		}
	}

	public virtual void Main()
	{
	}
}
