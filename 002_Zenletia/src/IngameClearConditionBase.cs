/*
 * Decides when a round ends or advances. Initialize subscribes to block recalculation and timer
 * ticks and records the stage type. When the unnamed main timer reaches zero, TimeOut runs. While
 * playing, if blocks remain but none can match and hammer mode is off, NoMoreMatchables runs; when
 * no blocks remain, the game goes to the next phase or to the clear. Each outcome is a virtual
 * method that calls BoardController, so subclasses can change it.
 */
using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;

public class IngameClearConditionBase {

	protected StageDetailType currentStageType;

	public IngameClearConditionBase () {
		
	}

	public virtual void Initialize () {
		RegistEventHandler ();
		// Initialize must be called before any outcome can fire; nothing here removes the
		// subscriptions.
		currentStageType = AlwaysOnMonoBehaviour<MapData>.instance.StageDetailType;
	}

	protected virtual void RegistEventHandler () {
		SingletonGameobject<BlockManager>.instance.OnRecalculatedBlocksEvent += OnRecalculatedBlocksEvent;
		SingletonGameobject<IngameTimeManager>.instance.OnTickTimeEvent += OnTickTimeEvent;
	}

	protected virtual void OnTickTimeEvent (string name, int remainTime) {
		// Only the unnamed main timer counts; named extra timers such as item timers never end the
		// round here.
		if (string.IsNullOrEmpty (name) && remainTime <= 0) {
			TimeOut ();
		}
	}

	protected virtual void OnRecalculatedBlocksEvent (int remains, int matchables) {
		// Recalculations that arrive while the board isn't playing are ignored.
		if (SingletonGameobject<BoardController>.instance.IsPlaying) {
			if (remains > 0 && matchables <= 0) {
				// In hammer mode, a board with no matches is left alone so the player can still
				// use the hammer.
				if (!SingletonGameobject<BlockManager>.instance.HammerMode) {
					NoMoreMatchables ();
				}
			} else if (remains <= 0) {
				NextPhaseOrClear ();
			}
		}
	}

	protected void NextPhaseOrClear () {
		// Goes to the next phase while phases remain, and to the clear only after the last one.
		if (AlwaysOnMonoBehaviour<MapData>.instance.RemainPhases) {
			ProceedNextPhase ();
		} else {
			ClearAllBlocks ();
		}
	}

	// 게임 진척도에 따라 오버라이딩
	protected virtual void TimeOut () {
		SingletonGameobject<BoardController>.instance.TimeOut ();
	}

	protected virtual void NoMoreMatchables () {
		SingletonGameobject<BoardController>.instance.NoMoreMatchables ();
	}

	// 스테이지 클리어시 보드리셋하고 다시 기타등등 하는 방식이 달라지기때문에 이제 선언때부터 분리시켜둔다.
	protected virtual void ClearAllBlocks () {
		SingletonGameobject<BoardController>.instance.ClearAllBlocks ();
	}

	protected virtual void ProceedNextPhase () {
		SingletonGameobject<BoardController>.instance.ProceedNextPhase ();
	}
}
