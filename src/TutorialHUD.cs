/*
 * Debug on-screen buttons that jump straight to tutorial steps through TutorialController's static
 * entry points. The left column calls ShippingState, so those buttons show their step only while
 * "TutorialShipping" is unfinished. The right column sets the gate flags first, so its continue
 * and deco steps can show. The "6" button also writes "Finish" for "TutorialShipping", which keeps
 * the shipping gate passed for this user in PlayerPrefs from then on.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialHUD : MonoBehaviour
{
	public	TutorialController	tutorialController;

	public virtual void OnGUI()
	{
		// GUI.Button returns true during the OnGUI call in which it was clicked, so each branch
		// runs once per click.
		if( GUI.Button(new Rect(0,100,100,50),"0") )
		{
			TutorialController.ShippingState("0");
		}
		if( GUI.Button(new Rect(0,150,100,50),"1") )
		{
			TutorialController.ShippingState("1");
		}
		if( GUI.Button(new Rect(0,200,100,50),"2") )
		{
			TutorialController.ShippingState("2");
		}
		if( GUI.Button(new Rect(0,250,100,50),"3") )
		{
			TutorialController.ShippingState("3");
		}
		if( GUI.Button(new Rect(0,300,100,50),"4") )
		{
			TutorialController.ShippingState("4");
		}
		if( GUI.Button(new Rect(0,350,100,50),"5") )
		{
			TutorialController.ShippingState("5");
		}
		if( GUI.Button(new Rect(380,100,100,50),"Empty") )
		{
			TutorialController.EmptyState();
		}
		if( GUI.Button(new Rect(380,200,100,50),"6") )
		{
			// Marks shipping done first, so the ShippingContinueState gate can pass.
			TutorialController.Finish("TutorialShipping");
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("6");
		}
		if( GUI.Button(new Rect(380,250,100,50),"7") )
		{
			// Buttons 7 to 11 set only the continue flag and rely on shipping already counting as
			// finished, through "6" or quest1Clear.
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("7");
		}
		if( GUI.Button(new Rect(380,300,100,50),"8") )
		{
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("8");
		}
		if( GUI.Button(new Rect(380,350,100,50),"9") )
		{
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("9");
		}
		if( GUI.Button(new Rect(380,400,100,50),"10") )
		{
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("10");
		}
		if( GUI.Button(new Rect(380,450,100,50),"11") )
		{
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("11");
		}
		if( GUI.Button(new Rect(380,500,100,50),"12") )
		{
			// Buttons 12 to 17 also set the result flag, which DecoState requires.
			TutorialController.SetContinue(true);
			TutorialController.SetResult(true);
			TutorialController.DecoState("12");
		}
		if( GUI.Button(new Rect(380,550,100,50),"13") )
		{
			TutorialController.SetContinue(true);
			TutorialController.SetResult(true);
			TutorialController.DecoState("13");
		}
		if( GUI.Button(new Rect(380,600,100,50),"14") )
		{
			TutorialController.SetContinue(true);
			TutorialController.SetResult(true);
			TutorialController.DecoState("14");
		}
		if( GUI.Button(new Rect(380,650,100,50),"15") )
		{
			TutorialController.SetContinue(true);
			TutorialController.SetResult(true);
			TutorialController.DecoState("15");
		}
		if( GUI.Button(new Rect(380,700,100,50),"16") )
		{
			TutorialController.SetContinue(true);
			TutorialController.SetResult(true);
			TutorialController.DecoState("16");
		}
		if( GUI.Button(new Rect(380,750,100,50),"17") )
		{
			TutorialController.SetContinue(true);
			TutorialController.SetResult(true);
			// Step 17 lowers the map shield and shows the finishing character.
			TutorialController.DecoState("17");
		}
	}
}
