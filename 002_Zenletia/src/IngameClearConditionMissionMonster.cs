using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using System.Collections.Generic;

/// <summary>
/// Adds a mission rule. The game advances to the next phase or clears as soon as the summed mission
/// block counts reach zero, along with the base rules.
/// </summary>
public class IngameClearConditionMissionMonster : IngameClearConditionBase {
	public IngameClearConditionMissionMonster () {
		
	}

	protected override void RegistEventHandler () {
		base.RegistEventHandler ();
		SingletonGameobject<BlockManager>.instance.OnRecalculatedMissionBlocksEvent += OnRecalculatedMissionBlocksEvent;
	}

	void OnRecalculatedMissionBlocksEvent (Dictionary<int, int> amountOfMissionBlocks) {
		// A null dictionary does nothing; an empty one totals 0 and counts as completed.
		if (amountOfMissionBlocks == null) {
			return;
		}

		int value = 0;
		foreach (var one in amountOfMissionBlocks) {
			value += one.Value;
		}

		// Example: counts {1: 2, 4: 0} total 2, so play continues.
		if (value <= 0) {
			NextPhaseOrClear ();
		}
	}
}
