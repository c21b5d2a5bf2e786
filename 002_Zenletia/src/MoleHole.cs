/*
 * Drives one hole of the mole board as a small state machine. Init wires the child sprites, tweens
 * and effects and registers one state object per MoleHoleStateType. The game manager then calls
 * GenerateMole to raise a new mole, MoleUpdate each frame to advance the current state, and
 * Touched on a tap. A hit either knocks off a helmet or finishes the mole, awarding score and
 * coins or, for bomb types, a penalty, and then moves to DEAD. In demo mode the manager, the stage
 * data and touch handling are bypassed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class MoleHole : MonoBehaviour {

	// 두더지 정보
	public int rowIndex;
	public int colIndex;
	public int touchCount;
	public int scorePoint;
	public int missPaneltyScore;

	// 상태에 따른 처리
	Dictionary<MoleHoleStateType, MoleStateBase> states = new Dictionary<MoleHoleStateType, MoleStateBase>();
	public MoleHoleStateType currentState;
	public MoleHoleStateType prevState;

	// 두더지 타입
	public MoleType moleType;

	// 잔상용 YPos 커브
	public AnimationCurve popCurve;
	public AnimationCurve fakeCurve;
	public AnimationCurve hideCurve;
	public AnimationCurve deadCurve;

	// 표현 오브젝트 들
	public CustomSpriteAnimation spriteAnimation;
	public UISprite moleSprite; // 자료구조 계산용 Sprite
	public UISprite holeFrontSprite;

	public TweenScale moleSpritePopTween;
	public TweenScale moleSpriteHelmetHitTween;
	public TweenScale moleSpriteFakeTween;
	public TweenScale moleSpriteFakeHideTween;
	public MoleHelmet helmet;
	public GameObject throwingHelmet;
	public GameObject hitSprite;
	public SkeletonAnimation hitSpine;
	public GameObject coinSprite;
	public Vector3 screenPos;

	private bool isDemo;

	private float fakeRate = 0.2f;
	/// <summary>
	/// Reset for each new mole by SetMoleStat.
	/// </summary>
	public float exposeTime = 1f;

	// 연속으로 발동하는 음성 관련
	private int voiceSoundNum = 1;
	private readonly int MAX_VOICE_HIT_SOUND_NUM = 4;

	public void Init(int row, int col, Vector3 initialPos, bool demo = false) {
		rowIndex = row;
		colIndex = col;

		moleSprite = transform.Find ("MoleSprite").GetComponent<UISprite> ();

		if (!demo) {
			holeFrontSprite = transform.Find ("HoleFrontSprite").GetComponent<UISprite> ();
			if (holeFrontSprite != null) {
				// Alternates the hole front art by column parity: even columns use one sprite and
				// odd columns the other.
				holeFrontSprite.spriteName = ( col % 2 == 0 ) ? "bonus_hole_02" : "bonus_hole_04" ;
			}
		}

		// Each TweenScale is sorted by its tweenGroup; any group other than POP, HELMET_HIT and
		// FAKE becomes the fake-hide tween, and a later tween in the same group replaces an
		// earlier one.
		TweenScale[] tweens = moleSprite.GetComponents<TweenScale> ();
		if( tweens != null ) {
			for( int i=0; i<tweens.Length; ++i) {
				if( tweens[i].tweenGroup == (int) MoleAnimationTweenSpriteType.POP ) {
					moleSpritePopTween = tweens [i];
				} else if (tweens [i].tweenGroup == (int)MoleAnimationTweenSpriteType.HELMET_HIT) {
					moleSpriteHelmetHitTween = tweens [i];
				} else if (tweens [i].tweenGroup == (int)MoleAnimationTweenSpriteType.FAKE) {
					moleSpriteFakeTween = tweens [i];
				}else {
					moleSpriteFakeHideTween = tweens [i];
				}
			}
		}

		// 두더지 머리에 씌우져 있는 헬멧 처리
		helmet = transform.Find ("MoleSprite/HelmetSprite").GetComponent<MoleHelmet> ();
		throwingHelmet = transform.Find ("ThrowingHelmet").gameObject;

		// The thrown helmet and the hit and coin effects hide themselves when their tween
		// finishes, so Touched only has to activate them.
		throwingHelmet.GetComponent<TweenPosition>().SetOnFinished(delegate() {
			throwingHelmet.SetActive(false);
		});

		spriteAnimation = moleSprite.GetComponent<CustomSpriteAnimation> ();

		hitSprite = transform.Find ("HitSprite").gameObject;
		// hitSprite ( ScaleTween을 창 전체로 출력 되기 때문에 game Object로 처리 ) 
		hitSprite.GetComponent<TweenScale>().SetOnFinished(delegate() {
			hitSprite.SetActive(false);
		});
		if (!demo) {
			hitSpine = transform.Find ("HitSpine").GetComponent<SkeletonAnimation> ();
		}
		// Coin Sprite
		coinSprite = transform.Find ("CoinSprite").gameObject;
		// coinSprite ( ScaleTween을 창 전체로 출력 되기 때문에 game Object로 처리 )
		coinSprite.GetComponent<TweenPosition>().SetOnFinished(delegate() {
			coinSprite.SetActive(false);
		});


		//상태 인스턴스 맵에 Push
		if(!states.ContainsKey(MoleHoleStateType.EMPTY) ) {
			states.Add (MoleHoleStateType.EMPTY, new MoleStateEmpty (this));
		}

		if(!states.ContainsKey(MoleHoleStateType.POP) ) {
			states.Add (MoleHoleStateType.POP, new MoleStatePop (this));
		}
		if(!states.ContainsKey(MoleHoleStateType.FAKE) ) {
			states.Add (MoleHoleStateType.FAKE, new MoleStateFake (this));
		}
		if(!states.ContainsKey(MoleHoleStateType.EXPOSE) ) {
			states.Add (MoleHoleStateType.EXPOSE, new MoleStateExpose (this));
		}
		if(!states.ContainsKey(MoleHoleStateType.HIDE) ) {
			states.Add (MoleHoleStateType.HIDE, new MoleStateHide (this));
		}
		if(!states.ContainsKey(MoleHoleStateType.DEAD) ) {
			states.Add (MoleHoleStateType.DEAD, new MoleStateDead (this));
		}

		// 기본 SpriteAnimation 데이터 세팅
		spriteAnimation.SetAnimationData (MoleGameManager.spriteAnimationDatas);

		transform.localPosition = initialPos;

		isDemo = demo;

		if (!isDemo) {
			Camera currentCamera = FindObjectOfType<Camera> ();
			// Caches this hole's screen position from the world translation column of its
			// transform, using the first Camera found; demo holes skip this.
			screenPos = currentCamera.WorldToScreenPoint (new Vector3 (transform.localToWorldMatrix.m03, transform.localToWorldMatrix.m13, transform.localToWorldMatrix.m23));
		}

		gameObject.SetActive (true);
	}

	IEnumerator HitSpineLoadWait() {
		while (hitSpine.state == null) {
			yield return null;
		}
		hitSpine.state.SetAnimation (0, "animation", false);
	}

	/// <summary>
	/// Exit of the old state runs before Enter of the new one, and prevState records the old state.
	/// </summary>
	public void ChangeState(MoleHoleStateType targetState) {
		states [currentState].Exit ();
		prevState = currentState;
		currentState = targetState;
		states [currentState].Enter ();
	}


	// MoleGameManager에서 두더지가 일정시간이 지나면 두더지 출연시키기
	public void GenerateMole(bool fake) {
		// A fake pop-up still draws a mole type and stats, but it is recorded with AddFake instead
		// of AddAppear.
		moleType = ( !isDemo ) ? MoleGameManager.instance.stageInfo.GetNewMoleType() : GetNewMoleTypeDemo() ;
		SetMoleStat ();

		if (!fake) {
			ChangeState (MoleHoleStateType.POP);

			if (!isDemo) {
				MoleGameManager.instance.gameResult.AddAppear (moleType);
			}
		} else {
			ChangeState (MoleHoleStateType.FAKE);

			if (!isDemo) {
				MoleGameManager.instance.gameResult.AddFake (moleType);
			}
		}
	}

	MoleType GetNewMoleTypeDemo() {
		// Random.Range with int arguments excludes the upper bound, so this yields MoleType values
		// 0 through 4.
		return (MoleType)Random.Range(0, 5);
	}

	// 임의 스테이터스 세팅
	private void SetMoleStat() {
		// Types not listed keep the previous mole's exposeTime, touchCount and penalty. Example:
		// HELMET needs two touches with exposeTime 1.5, and each bomb type takes the stage's bomb
		// damage as a positive penalty.
		switch (moleType) {
		case MoleType.NORMAL :
			exposeTime = 1f;
			touchCount = 1;
            missPaneltyScore = 0;
			break;
		case MoleType.FAST	: 
			exposeTime = 0.5f;
			touchCount = 1;
            missPaneltyScore = 0;
			break;
        case MoleType.COIN :
            exposeTime = 0.8f;
            touchCount = 1;
			missPaneltyScore = 0;
			break;
		case MoleType.HELMET:
			exposeTime = 1.5f;
			touchCount = 2;
            missPaneltyScore = 0;
			break;
		case MoleType.BOMB_NORMAL:
			exposeTime = 2f;
			touchCount = 1;
			if (!isDemo) {
				missPaneltyScore = Mathf.Abs(MoleGameManager.instance.stageInfo.bombMoleDemage) ;
			}
			break;
		case MoleType.BOMB_HELMET:
			exposeTime = 2f;
			touchCount = 1;
			if (!isDemo) {
				missPaneltyScore = Mathf.Abs(MoleGameManager.instance.stageInfo.bombMoleDemage) ;
			}
			break;
		case MoleType.BOMB_COIN:
			exposeTime = 2f;
			touchCount = 1;
			if (!isDemo) {
				missPaneltyScore = Mathf.Abs(MoleGameManager.instance.stageInfo.bombMoleDemage) ;
			}
			break;
		case MoleType.CON_HELMET:
			exposeTime = 2f;
			touchCount = 1;
            missPaneltyScore = 0;
			break;
		}

		if (!isDemo) {
			// Bomb hits never add scorePoint in Touched; they go through MissPanelty instead.
			scorePoint = MoleGameManager.instance.stageInfo.GetScore (moleType);
		}
	}

	// MoleGameManager Update()에서 호출 
	public void MoleUpdate(float deltaTime) {
		states [currentState].Update (deltaTime);
	}

	// 유저터치 처리 함수
	public void Touched() {
		// Taps count only while the mole is fully exposed; in every other state they are ignored.
		if (isDemo) return;

		if( currentState == MoleHoleStateType.EXPOSE ) {
			// Example: a HELMET mole starts at 2, so the first tap drops it to 1 and throws off
			// the helmet, and the second tap finishes it.
			if (touchCount > 1 ) {
				touchCount--;
				// 헬멧 아이템
				moleSpriteHelmetHitTween.ResetToBeginning();
				moleSpriteHelmetHitTween.PlayForward();
				spriteAnimation.Play("HELMET_IDLE_TAKEOFF");
				helmet.TakeOff ();
				throwingHelmet.SetActive (true);

			} else {
				hitSprite.gameObject.SetActive(true);
				StartCoroutine ("HitSpineLoadWait");

				// voice 및 soundEffect
				if (moleType == MoleType.BOMB_NORMAL || moleType == MoleType.BOMB_HELMET || moleType == MoleType.BOMB_COIN || moleType == MoleType.CON_HELMET) {
					AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("voice_mole_hit_6");
					// 폭탄을 터트린 경우 : 패널티 부여
					MissPanelty ();
				} else {
					// About a 30% chance per hit to also play the next voice clip in the cycle.
					if(Random.Range (0.0f, 1.0f) < 0.3f) {
						PlayMoleHitVoice ();
					}

					AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound (SoundFileName.GetMoleHitSound ());
					
					// 코인의 경우
					if (moleType == MoleType.COIN) {
						coinSprite.SetActive(true);
						MoleGameManager.instance.AddCoin ();
						AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound ("se_con_bonus");
					}

					// 정상적인 두더지 : 점수 부여
					MoleGameManager.instance.AddScore (scorePoint);
				}
				// Both the bomb branch and the normal branch end in DEAD and count as a clear.
				ChangeState (MoleHoleStateType.DEAD);
				MoleGameManager.instance.gameResult.AddClear (moleType);
			}
		}
	}

	private void PlayMoleHitVoice() {
		// Example: successive calls play clips 1, 2, 3, 4 and then wrap back to 1.
		AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound(string.Format ("voice_mole_hit_{0}", voiceSoundNum));

		voiceSoundNum++;
		if (voiceSoundNum > MAX_VOICE_HIT_SOUND_NUM) {
			voiceSoundNum = 1;
		}
	}
	/// <summary>
	/// Shows the smoke on every non-demo call, but subtracts score and counts a bomb miss only when
	/// the penalty is nonzero.
	/// </summary>
	public void MissPanelty() {
		if (isDemo) return;
		// 부정적인 결과 연출
		MoleGameManager.instance.moleGameLayer.ShowSmoke (this);
		if (Mathf.Abs(missPaneltyScore) > 0) {
			MoleGameManager.instance.DecreaseScore(missPaneltyScore);
			MoleGameManager.instance.gameResult.bombMissCount++;
		}
	}
}
