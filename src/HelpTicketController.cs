using UnityEngine;

public class HelpTicketController : MonoBehaviour
{
	
	// Use this for initialization
	public virtual void Start()
	{
		
	}
}
