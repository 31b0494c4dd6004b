/*
 * A test screen for relay offers that draws through swappable states. OnEnable installs a state
 * showing only a back button and requests the inbox. When the callback delivers the offers, it
 * swaps in the offer list state. Each offer row sends an accept request, and that request's
 * response handler is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TestRequest : TestGUIDrawer {
	public interface IState{
		void Draw();
	}
	/// <summary>
	/// Cleared in OnDisable and rebuilt in OnEnable; OnGUI calls it with no null check.
	/// </summary>
	private IState state;
	public TestRequest() : base() { }
	public virtual void OnGUI() {
		state.Draw();
	}
	public virtual void OnEnable() {
		state = null;
		state = new BaseState(this);
		GameModels.relay.CallInbox(new CallableAction<List<RelayModel.Offer>>(delegate(List<RelayModel.Offer> offers) {
			this.state = new AcceptListState(this, offers);
		}));
	}
	public virtual void OnDisable() {
		state = null;
	}
	public override void Main() { }
	[System.Serializable]
	public class BaseState : IState {
		protected Rect backButtonRect;
		protected TestRequest c;
		public BaseState(TestRequest controller){
			backButtonRect = new Rect(0, 0, 100, 80);
			c = controller;
		}
		public virtual void Draw() {
			DrawBackButton();
		}
		protected virtual void DrawBackButton() {
			if (GUI.Button(backButtonRect, "back")) {
				// Back passes control to the inherited scene-back delegate on the controller.
				c.BackSceneDelegate();
			}        
		}
		
	}
	[System.Serializable]
	public class AcceptListState : BaseState {
		private List<RelayModel.Offer> _offers;
		public AcceptListState(TestRequest controller, List<RelayModel.Offer> offers) : base(controller){
			_offers = offers;
		}
		public override void Draw() {
			DrawBackButton();
			GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
			// An empty offer list shows a "no offers" box instead of rows.
			if (_offers.Count > 0) {
				for (var i = 0; i < _offers.Count; i++) {
					DrawOffer(_offers[i]);
				}
			} else {
				GUILayout.Box("no offers");
			}
			GUILayout.EndArea();
		}
		private void DrawOffer(RelayModel.Offer offer) {
			if (GUILayout.Button("ASSEPT:" + offer, GUILayout.MinHeight(50))) {
				GameModels.relay.CallAccept(offer.id, new HashtableCallable(delegate(Hashtable data){
				}));
			}
		}
	}
}
