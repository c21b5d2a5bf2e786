using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

/// <summary>
/// Adds a boss to the base rules. The boss's death is reported to the board, block recalculations
/// no longer end the round once the boss is dead, and on the main timeout the boss controller is
/// told before the normal timeout runs.
/// </summary>
public class IngameClearConditionBoss : IngameClearConditionBase {
	public IngameClearConditionBoss () {
		
	}

	protected override void RegistEventHandler () {
		base.RegistEventHandler ();
		SingletonGameobject<BossController>.instance.OnBossStatusChangedEvent += OnBossStatusChanged;
	}

	protected override void OnRecalculatedBlocksEvent (int remains, int matchables) {
		// Once the boss is dead, neither a board with no matches nor an empty board triggers an
		// outcome here.
		if (!SingletonGameobject<BossController>.instance.BossDead) {
			base.OnRecalculatedBlocksEvent (remains, matchables);
		}
	}

	void OnBossStatusChanged (IngameBoss boss) {
		if (boss.IsDead) {
			SingletonGameobject<BoardController>.instance.BossDead ();
		}
	}

	protected override void OnTickTimeEvent (string name, int remainTime) {
		if (string.IsNullOrEmpty (name) && remainTime <= 0) {
			// The boss controller handles the timeout first, then the board's TimeOut runs.
			SingletonGameobject<BossController>.instance.TimeOut ();
			TimeOut ();
		}
	}
}
