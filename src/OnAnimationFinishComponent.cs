/*
 * When OnAnimationFinish is called, the chosen Command either destroys this GameObject or
 * deactivates it together with all its children; any other value does nothing.
 */
using UnityEngine;

[System.Serializable]
public class OnAnimationFinishComponent : MonoBehaviour
{
	public Command command;
	
	public virtual void OnAnimationFinish()
	{
		switch ( command )
		{
			case Command.DESTROY:
				Destroy( gameObject );
				break;
			case Command.DISABLE:
				gameObject.SetActiveRecursively( false );
				break;
		}
 	}
	
	public virtual void Main()
	{	
	}
	
	
        [System.Serializable]
        public enum Command
        {
            DESTROY = 0,
            DISABLE = 1,
        }
}
