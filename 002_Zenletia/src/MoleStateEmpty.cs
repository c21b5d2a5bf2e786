/*
 * Idle state of a hole: it hides the mole sprite on entry and otherwise only advances the base
 * timer.
 */
using UnityEngine;

public class MoleStateEmpty : MoleStateBase {
	public MoleStateEmpty(MoleHole moleHole) {
		SetOwner (moleHole);
	}

	public override void Enter() {
		stateOwner.moleSprite.gameObject.SetActive (false);
		base.Enter ();
	}

	public override void Update(float deltaTime) {
		base.Update (deltaTime);
	}

	public override void Exit(){
		base.Exit ();
	}
}
