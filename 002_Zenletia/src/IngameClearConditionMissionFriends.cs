using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections.Generic;

/// <summary>
/// Adds a mission rule. Whenever the mission block counts are recalculated, they are summed, and
/// the game moves to the next phase or clears once the total is zero or less.
/// </summary>
public class IngameClearConditionMissionFriends : IngameClearConditionBase {
	public IngameClearConditionMissionFriends () {
		
	}

	protected override void RegistEventHandler () {
		base.RegistEventHandler ();
		SingletonGameobject<BlockManager>.instance.OnRecalculatedMissionBlocksEvent += OnRecalculatedMissionBlocksEvent;
	}

	void OnRecalculatedMissionBlocksEvent (Dictionary<int, int> amountOfMissionBlocks) {
		// A null report is ignored; an empty dictionary sums to 0 and advances the game.
		if (amountOfMissionBlocks == null) {
			return;
		}

		int value = 0;
		foreach (var one in amountOfMissionBlocks) {
			value += one.Value;
		}

		// Example: counts {3: 0, 5: 0} give a total of 0, which advances the game.
		if (value <= 0) {
			NextPhaseOrClear ();
		}
	}
}
