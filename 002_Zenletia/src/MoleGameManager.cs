/*
 * Runs a timed whack-a-mole round on a 5 by 5 grid of holes. Start loads stage settings from
 * MapData, or returns to the previous scene if there are none. It then builds the holes, prepares
 * the layer, waits for an optional tutorial and plays a ready-go intro that calls GameStart. While
 * time remains, Update spawns random moles into empty holes, with the batch size and spacing set
 * by the remaining time, and advances every hole. Touches go to the nearest exposed hole. Score
 * and coins are kept non-negative, star levels change when a threshold is crossed, and results
 * collect in gameResult until time runs out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Zenletia.Support;

/// <summary>
/// Singleton scene controller; holes, the layer and the input manager are all found on this same
/// GameObject or under the layer's Stage child.
/// </summary>
public class MoleGameManager : MonoBehaviour {
	/// <summary>
	/// Replaced in Start by MapData's stage info; StarRewardOnOff reads its star2RewardScore and
	/// star3RewardScore thresholds.
	/// </summary>
	public MoleStageInfo stageInfo;

	/// <summary>
	/// Fetched in Start from the same GameObject, before InitMole, which needs its Stage child.
	/// </summary>
	[HideInInspector]
	public MoleGameLayer moleGameLayer;

	//input
	TouchInputManager inputManager;

	//game params
	float remainTime;
	//생성조절시간
	float fakeCoolTime;
	//멈춤체크
	bool paused;
	//game end
	bool gameEnd;

	//const value
	float DEFAULT_PLAY_TIME = 60f;
	/// <summary>
	/// Grid size; moleHoles is indexed [row][col], and every loop and GetMoleHolePos depend on
	/// these two values.
	/// </summary>
	public readonly int MOLE_COUNT_ROW = 5;
	public readonly int MOLE_COUNT_COL = 5;

	/// <summary>
	/// Spacing in layer units; row steps along x by HOLE_SIZE_X and col steps along y by
	/// HOLE_SIZE_Y.
	/// </summary>
	public readonly float HOLE_SIZE_X = 110f;
	public readonly float HOLE_SIZE_Y = 120f;
	/// <summary>
	/// Fallback touch radius; InitMole replaces it with the screen distance between two
	/// neighbouring holes whenever both grid dimensions exceed 1.
	/// </summary>
	float INRANGE_TOUCH_DISTANCE = 30f;

	/// <summary>
	/// Cooldown for flagged moles: fakeCoolTime counts down in Update and FakeCheck refills it to
	/// this value each time it lets one through.
	/// </summary>
	readonly float FAKE_TIC = 4f;

	/// <summary>
	/// Moles.
	/// </summary>
	List<List<MoleHole>> moleHoles = new List<List<MoleHole> >();
	/// <summary>
	/// Countdown to the next spawn batch; it starts at 0.5 and is later refilled from GetTicDelay,
	/// and GameStart does not reset it.
	/// </summary>
	float nextTicTime = 0.5f;

	/// <summary>
	/// score
	/// </summary>
	float _score;
	/// <summary>
	/// Score and coins are stored as floats but read through the int properties below, which round
	/// and clamp them at zero.
	/// </summary>
	float _coinCount;

	//결과 기록
	public MoleGameRecord gameResult = new MoleGameRecord();

	/// <summary>
	/// Play time divided by 60, used to stretch the phase boundaries in GetTicDelay and
	/// GetMoleCountForGenerate; a 90 second stage gives 1.5, so the first phase lasts while more
	/// than 75 seconds remain.
	/// </summary>
	float balanceScaleFactor = 1f;

	#region singleton
    /// <summary>
    /// Set in Awake; if two instances exist, the one that woke last is returned.
    /// </summary>
    static MoleGameManager _instance = null;
    public static MoleGameManager instance {
        get {
            return _instance;
        }
    }
	#endregion

	/// <summary>
	/// Registering here, before any Start, lets other components reach the manager during their own
	/// Start.
	/// </summary>
	void Awake(){
		_instance = this;
	}

	#region sprite animationData

	/// <summary>
	/// Static, so the clip list is shared by every instance and survives scene reloads.
	/// </summary>
	public static List<SpriteAnimationData> _spriteAnimationDatas = new List<SpriteAnimationData>();

	/// <summary>
	/// Appends one clip per mole kind and phase, keyed by clipName: POP, IDLE and DEAD for normal,
	/// fast, coin, helmet and the three bomb kinds, plus HELMET_IDLE_TAKEOFF. Each frame pairs a
	/// sprite name with a nextFrameDelay value.
	/// </summary>
	static void InitSpriteAnimationData(){
		SpriteAnimationData data;

		//--------------------NORMAL_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "NORMAL_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();

		// POP clips are two identical frames with zero delay, so they show the first sprite and
		// finish at once.
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0,
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0
		});

		_spriteAnimationDatas.Add(data);

		//--------------------NORMAL_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "NORMAL_IDLE";
		data.loop = true;
		data.playSprites = new List<SpriteAnimationFrame>();

		// The first frame is held at 0.3 and the rest at 0.1, giving a pause before each blink
		// cycle in this looping clip.
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0.3f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_02",
			nextFrameDelay = 0.1f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_03",
			nextFrameDelay = 0.1f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0.1f
		});

		_spriteAnimationDatas.Add(data);

		//--------------------NORMAL_DEAD------------------//
		data = new SpriteAnimationData();
		// DEAD clips do not loop, so they stop on their last frame.
		data.clipName = "NORMAL_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_04",
			nextFrameDelay = 0.1f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_05",
			nextFrameDelay = 0
		});

		_spriteAnimationDatas.Add(data);

		//--------------------FAST_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "FAST_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0,
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------FAST_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "FAST_IDLE";
		data.loop = true;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		// FAST_IDLE switches between two sprites every 0.1, unlike NORMAL_IDLE's held first frame.
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0.1f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_05",
			nextFrameDelay = 0.1f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_01",
			nextFrameDelay = 0.1f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_05",
			nextFrameDelay = 0.1f
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------FAST_DEAD------------------//
		data = new SpriteAnimationData();
		data.clipName = "FAST_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_04",
			nextFrameDelay = 0.1f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_05",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);

		//--------------------COIN_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "COIN_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_01",
			nextFrameDelay = 0,
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_01",
			nextFrameDelay = 0
		});

		_spriteAnimationDatas.Add(data);

		//--------------------COIN_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "COIN_IDLE";
		data.loop = true;
		data.playSprites = new List<SpriteAnimationFrame>();

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_01",
			nextFrameDelay = 0.1f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_02",
			nextFrameDelay = 0.1f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_03",
			nextFrameDelay = 0.1f
		});

		// COIN_IDLE holds its last frame for 0.3 before looping back to the first.
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_04",
			nextFrameDelay = 0.3f
		});

		_spriteAnimationDatas.Add(data);

		//--------------------COIN_DEAD------------------//
		data = new SpriteAnimationData();
		data.clipName = "COIN_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_05",
			nextFrameDelay = 0
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_06",
			nextFrameDelay = 0
		});

		_spriteAnimationDatas.Add(data);

		//--------------------HELMET_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "HELMET_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_01",
			nextFrameDelay = 0,
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_01",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);

		//--------------------HELMET_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "HELMET_IDLE";
		data.loop = true;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_01",
			nextFrameDelay = 0.3f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_02",
			nextFrameDelay = 0.05f
		});
		
		_spriteAnimationDatas.Add(data);

		//--------------------HELMET_IDLE_TAKEOFF------------------//
		data = new SpriteAnimationData();
		// Loops on one sprite repeated twice with zero delay, so it shows a fixed image.
		data.clipName = "HELMET_IDLE_TAKEOFF";
		data.loop = true;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_04",
			nextFrameDelay = 0
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_04",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);

		//--------------------HELMET_DEAD------------------//
		data = new SpriteAnimationData();
		data.clipName = "HELMET_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();

		// HELMET_DEAD has three frames with short delays of 0.06 and 0.07.
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_03",
			nextFrameDelay = 0.06f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_04",
			nextFrameDelay = 0.07f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_05",
			nextFrameDelay = 0.07f
		});
		_spriteAnimationDatas.Add(data);



		//--------------------BOMB_NORMAL_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_NORMAL_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_01",
			nextFrameDelay = 0,
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_01",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------BOMB_NORMAL_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_NORMAL_IDLE";
		data.loop = true;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_01",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_02",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_03",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_04",
			nextFrameDelay = 0.2f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_05",
			nextFrameDelay = 0.2f
		});

		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_06",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_bomb_07",
			nextFrameDelay = 0.2f
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------BOMB_NORMAL_DEAD------------------//
		data = new SpriteAnimationData();
		// The bomb DEAD clips reuse the plain normal, helmet and coin sprites rather than bomb
		// sprites.
		data.clipName = "BOMB_NORMAL_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_04",
			nextFrameDelay = 0.1f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_normal_05",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);



		//--------------------BOMB_HELMET_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_HELMET_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_01",
			nextFrameDelay = 0,
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_01",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------BOMB_HELMET_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_HELMET_IDLE";
		// BOMB_HELMET_IDLE and BOMB_COIN_IDLE have loop set to false, unlike the other IDLE clips,
		// so they play through once.
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_01",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_02",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_03",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_04",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_05",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_06",
			nextFrameDelay = 0.2f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_bomb_07",
			nextFrameDelay = 0.2f
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------BOMB_HELMET_DEAD------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_HELMET_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_05",
			nextFrameDelay = 0,
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_helmet_06",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);


		//--------------------BOMB_COIN_POP------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_COIN_POP";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_01",
			nextFrameDelay = 0,
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_01",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------BOMB_COIN_IDLE------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_COIN_IDLE";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_01",
			nextFrameDelay = 0.25f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_02",
			nextFrameDelay = 0.25f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_03",
			nextFrameDelay = 0.25f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_04",
			nextFrameDelay = 0.25f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_05",
			nextFrameDelay = 0.25f
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_bomb_06",
			nextFrameDelay = 0.25f
		});
		
		_spriteAnimationDatas.Add(data);
		
		//--------------------BOMB_COIN_DEAD------------------//
		data = new SpriteAnimationData();
		data.clipName = "BOMB_COIN_DEAD";
		data.loop = false;
		data.playSprites = new List<SpriteAnimationFrame>();
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_05",
			nextFrameDelay = 0
		});
		
		data.playSprites.Add(new SpriteAnimationFrame(){
			spriteName = "mole_coin_06",
			nextFrameDelay = 0
		});
		
		_spriteAnimationDatas.Add(data);
	}

	/// <summary>
	/// Fills the list on first read when it is null or empty, so callers outside Start also get the
	/// clips.
	/// </summary>
	public static List<SpriteAnimationData> spriteAnimationDatas{
		get{
			if((_spriteAnimationDatas == null || _spriteAnimationDatas.Count == 0)){
				InitSpriteAnimationData();
			}
			return _spriteAnimationDatas;
		}
	}

	#endregion


	// Use this for initialization
	IEnumerator Start () {
		// Start is a coroutine so it can wait for the tutorial before the intro begins.
		SoundManager.instance.PlayBGM("bgm_ingame_bonus", true);

		inputManager = gameObject.GetComponent<TouchInputManager>();
		// Touched is registered as the callback for touch input; it ignores touches until
		// GameStart sets remainTime.
		inputManager.AddTrackingTouchInput(false, Touched);

		moleGameLayer = gameObject.GetComponent<MoleGameLayer>();

		InitSpriteAnimationData();

		//스테이지 정보 불러오기
		if (MapData.instance != null && MapData.instance.MoleStageInfo != null) {
			stageInfo = AlwaysOnMonoBehaviour<MapData>.instance.MoleStageInfo;
			// The play time and the scale factor come from the same GetTime value; 60 seconds
			// gives a factor of 1, which keeps the phase limits at 50, 40, 30, 20 and 10 seconds.
			DEFAULT_PLAY_TIME = MapData.instance.GetTime();
            balanceScaleFactor = MapData.instance.GetTime() / 60f;
		} else {
			Debug.Log("Load Json Stage Info In Client");
			SceneManager.instance.GoToPreviousScene();
			yield break;
		}

		//두더지 초기화
		InitMole();

		// Runs after InitMole and before the intro, so the layer shows the play time and a zero
		// score while the intro plays.
		InitGame();

        // The intro dims the board, and its widgets are raised by 100 depth so they draw above the
        // dim and the holes.
        var readyGo = IngameReadyGo.Create(gameObject);
		moleGameLayer.transform.FindChild("Dim").gameObject.SetActive(true);
		foreach(var w in readyGo.GetComponentsInChildren<UIWidget>(true)){
			w.depth += 100;
		}

		#region READY GO TUTORIAL
		// If a tutorial must show, Start waits here each frame until the tutorial layer closes; if
		// ShowTutorial returns null, the flag is cleared and no waiting happens.
		bool isTutorial = ZenleTiaUtils.CheckTutorial(Zenletia.Model.TutorialType.BONUS_STAGE);
		if(isTutorial){
			var layer = SimpleTutorialLayer.ShowTutorial(false, new [] {Zenletia.Model.TutorialType.BONUS_STAGE});
			if(layer != null){
				layer.OnCloseLayer += delegate() {
					isTutorial = false;
				};
			} else {
				isTutorial = false;
			}
			while(isTutorial){
				yield return null;
			}
		}

		// GameStart is given to the intro as its callback, so play begins only when the intro
		// calls it.
		readyGo.Show(GameStart);
		#endregion
	}

	/// <summary>
	/// Reads round the float score; writes clamp it at zero, so a score of 3 lowered by 5 becomes
	/// 0, not -2.
	/// </summary>
	int score{
		get{
			return Mathf.RoundToInt(_score);
		}
		set{
			_score = value;
			if(_score < 0)
				_score = 0;
		}
	}

	/// <summary>
	/// Same rounding and clamping as score, applied to the coin count.
	/// </summary>
	int coinCount{
		get{
			return Mathf.RoundToInt(_coinCount);
		}
		set{
			_coinCount = value;
			if(_coinCount < 0)
				_coinCount = 0;
		}
	}

	void InitGame(){
		moleGameLayer.InitGame(DEFAULT_PLAY_TIME);
		ScoreUpdate(false);
	}

	/// <summary>
	/// Setting remainTime is what unlocks Update and Touched, because both return early while it is
	/// zero or below.
	/// </summary>
	public void GameStart(){
		moleGameLayer.transform.FindChild("Dim").gameObject.SetActive(false);
		moleGameLayer.StartGame();
		remainTime = DEFAULT_PLAY_TIME;
		// Starting fakeCoolTime full means no flagged mole can appear during the first FAKE_TIC
		// seconds of play.
		fakeCoolTime = FAKE_TIC;
		gameEnd = false;

		// Records real elapsed time for the duration check, plus a Java-style timestamp of the
		// local start time.
		gameResult.startTime = Time.realtimeSinceStartup;
		//DateTime => Timestamp
		gameResult.gameStartTime = ZenleTiaUtils.DateTimeToJavaTimestamp(DateTime.Now);
	}

	/// <summary>
	/// Clones the Stage/MoleHole template under Stage once per cell, then raises each clone's
	/// widget depths and places it with GetMoleHolePos.
	/// </summary>
	void InitMole(){
		GameObject obj = moleGameLayer.transform.Find("Stage/MoleHole").gameObject;
		List<UIWidget> widgets = new List<UIWidget> ();
		for(int row = 0; row < MOLE_COUNT_ROW; row++){
			moleHoles.Add(new List<MoleHole>());
			for(int col = 0; col < MOLE_COUNT_COL; col++){

				moleHoles[row].Add(NGUITools.AddChild(moleGameLayer.transform.Find("Stage").gameObject, obj).GetComponent<MoleHole>());
				// Each hole's UIWidgets are gathered into the shared widgets list before the depth
				// offset is applied.
				moleHoles[row][col].GetComponentsInChildren<UIWidget>(true, widgets);
				for(int w = 0; w < widgets.Count; w++) {
					// The offset (MOLE_COUNT_COL - col) * widget count raises lower cols more;
					// with 4 widgets, col 0 gains 20 and col 4 gains 4, so holes at smaller y draw
					// over the holes above them.
					widgets[w].depth += ((MOLE_COUNT_COL - col) * widgets.Count);
				}
				moleHoles[row][col].Init(row, col, GetMoleHolePos(row, col));
				// Names each clone "row,col".
				moleHoles[row][col].gameObject.name = string.Format("{0},{1}", row, col);
			}
		}

		if(MOLE_COUNT_ROW > 1 && MOLE_COUNT_COL > 1){
			// The touch radius becomes the screen distance between holes [0][0] and [0][1], so a
			// touch must land closer than one hole spacing to the hole's centre.
			INRANGE_TOUCH_DISTANCE = Vector3.Distance(moleHoles[0][0].screenPos, moleHoles[0][1].screenPos);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Also returns early before GameStart, since remainTime starts at its default of zero.
		if(paused || gameEnd)
			return;

		if(remainTime <= 0f)
			return;

		//creates
		if(nextTicTime > 0f){
			// The countdown runs until it reaches zero or below; on the next frame the else branch
			// spawns a batch and refills it, so any overshoot is dropped rather than carried over.
			nextTicTime -= Time.deltaTime;
		}else {
			GenerateMole();
			nextTicTime = GetTicDelay();
		}

		//mole animation update
		for(int row = 0; row < MOLE_COUNT_ROW; row++){
			for(int col = 0; col < MOLE_COUNT_COL; col++){
				// Every hole advances by the same frame delta, including holes filled earlier in
				// this frame.
				moleHoles[row][col].MoleUpdate(Time.deltaTime);
			}
		}

		//time update
		remainTime -= Time.deltaTime;
		moleGameLayer.UpdateTime(remainTime);

		//time over
		if(remainTime <= 0f){
			// On the frame time runs out, the end time is stored, gameEnd stops further updates
			// and the layer shows the result built in gameResult.
			gameResult.endTime = Time.realtimeSinceStartup;

			gameEnd = true;
			moleGameLayer.OffWarning();
			moleGameLayer.ShowTimeOver(gameResult);
		}
		
		//generate tic
		if(fakeCoolTime > 0f) {
			// The flag cooldown only counts down while Update is running, so pauses do not shorten
			// it.
			fakeCoolTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// While paused, Update and Touched both return early, so the timer, spawning and hits all
	/// stop.
	/// </summary>
	public void PauseToggle(bool pause){
		paused = pause;
	}

	public void AddScore(int val){
		// Called before the score changes, because it compares the old score against the star
		// thresholds.
		StarRewardOnOff(score, val);
		score += val;
		ScoreUpdate(false);
		// The stored result is the score after clamping.
		gameResult.score = score;
	}

	public void DecreaseScore(int val){
		// The penalty is shown and recorded at its full value, even when clamping at zero removes
		// less than that from the score.
		moleGameLayer.ShowLostScore(val);
		gameResult.AddPaneltyScore(val);
		StarRewardOnOff(score, -val);
		score -= val;
		ScoreUpdate(true);
		gameResult.score = score;
	}

	/// <summary>
	/// 별상태를 정해진 점수에 정해진 상태대로 delta에 의해 점수가 갱신될 때 변화시킨다.
	/// </summary>
	/// <param name="beforeScore">Before score.</param>
	/// <param name="addVal">Delta.</param>
	void StarRewardOnOff(int beforeScore, int addVal){
		// Worked example with star2 at 100 and star3 at 200: going from 90 to 240 fires both
		// upward checks, so the last call is SetStar(3). Going from 240 back to 90 fires
		// SetStar(2) and then SetStar(1). The order of the four checks makes the final call the
		// correct level.
		if(beforeScore < stageInfo.star2RewardScore && beforeScore + addVal >= stageInfo.star2RewardScore){
			moleGameLayer.SetStar(2);
		}
		if(beforeScore < stageInfo.star3RewardScore && beforeScore + addVal >= stageInfo.star3RewardScore){
			moleGameLayer.SetStar(3);
		}
		
		if(beforeScore >= stageInfo.star3RewardScore && beforeScore + addVal < stageInfo.star3RewardScore){
			moleGameLayer.SetStar(2);
		}
		if(beforeScore >= stageInfo.star2RewardScore && beforeScore + addVal < stageInfo.star2RewardScore){
			moleGameLayer.SetStar(1);
		}
	}

	public void AddCoin(){
		// Each call adds exactly one coin, then copies the rounded count to the result and to the
		// layer.
		coinCount++;
		gameResult.coinCount = coinCount;
		moleGameLayer.UpdateCoin(coinCount);
	}

	public void ScoreUpdate(bool decrease){
		moleGameLayer.UpdateScore(score, decrease);
	}

	/// <summary>
	/// With the default sizes, x = row * 110 - 220, which spans -220 to 220 and is centred, while y
	/// = 120 * (col - 2.5), which spans -300 to 180.
	/// </summary>
	Vector3 GetMoleHolePos(int row, int col){
		return new Vector3(row * HOLE_SIZE_X - (HOLE_SIZE_X * MOLE_COUNT_ROW * 0.5f) + (HOLE_SIZE_X * 0.5f), HOLE_SIZE_Y * (col - 0.5f * MOLE_COUNT_COL), 0);
	}

	MoleHole GetMoleHoleByPos(Vector3 screenPos){
		// Holes are keyed by distance in a SortedList, so Keys[0] is the nearest one; if two holes
		// are exactly the same distance away, the first found in row-major order is kept.
		SortedList<float, MoleHole> searchList = new SortedList<float, MoleHole>();
		for(int row = 0; row < MOLE_COUNT_ROW; row++){
			for(int col = 0; col < MOLE_COUNT_COL; col++){
				// Only holes in the EXPOSE state can be hit; all other states are skipped.
				if(moleHoles[row][col].currentState == MoleHoleStateType.EXPOSE){
					float distance = Vector3.Distance(moleHoles[row][col].screenPos, screenPos);
					if(!searchList.ContainsKey(distance))
						searchList.Add(distance, moleHoles[row][col]);
				}
			}
		}

		// Returns the nearest exposed hole only when it is strictly inside the touch radius;
		// otherwise it returns null.
		if(searchList.Values.Count > 0 && searchList.Keys[0] < INRANGE_TOUCH_DISTANCE)
			return searchList.Values[0];
		return null;
	}

	void GenerateMole(){
		// A count of zero or less means this tic spawns nothing.
		int generateCount = GetMoleCountForGenerate();
		if(generateCount <= 0)
			return;

		List<KeyValuePair<int, int>> randomPos = new List<KeyValuePair<int, int>> ();
		for(int row = 0; row < MOLE_COUNT_ROW; row++){
			for(int col = 0; col < MOLE_COUNT_COL; col++){
				// Only EMPTY holes are candidates for a new mole.
				if(moleHoles[row][col].currentState == MoleHoleStateType.EMPTY){
					randomPos.Add(new KeyValuePair<int, int> (row, col));
				}
			}
		}

		// When fewer empty holes are free than requested, this tic spawns nothing at all rather
		// than a partial batch.
		if(randomPos.Count < generateCount)
			return;

		for(int i = 0; i < generateCount; i++) {
			// Random.Range with ints excludes the upper bound, and each chosen position is
			// removed, so no hole receives two moles in one batch.
			int randomIdx = UnityEngine.Random.Range(0, randomPos.Count);
			// FakeCheck is called once per mole, and it refills the cooldown when it returns true,
			// so at most one mole per batch is flagged.
			moleHoles[randomPos[randomIdx].Key][randomPos[randomIdx].Value].GenerateMole(FakeCheck());
			randomPos.RemoveAt(randomIdx);
		}
	}

	/// <summary>
	/// 주기적으로 생겨나지 않게 하기 위해
	/// '마커 붙은 놈'이 나오기 위한 규칙을 만든다.
	/// </summary>
	/// <returns><c>true</c>, if check was fakeed, <c>false</c> otherwise.</returns>
	bool FakeCheck(){
		// Returns true only once the cooldown has run out, and restarts it at the same time, so
		// flagged moles are at least FAKE_TIC seconds of running time apart.
		if(fakeCoolTime <= 0f){
			fakeCoolTime = FAKE_TIC;
			return true;
		}
		return false;
	}

	float GetTicDelay(){
		// With a factor of 1, the delay between batches is 1.2 above 50 seconds left, 1 from 30 to
		// 50, 0.8 from 10 to 30 and 0.5 at 10 or below. Each upper bound is inclusive.
		if(remainTime > (50f * balanceScaleFactor)){
			return 1.2f;
		}else if (40f * balanceScaleFactor < remainTime && remainTime <= (50f * balanceScaleFactor)){
			return 1f;
		}else if (30f * balanceScaleFactor < remainTime && remainTime <= (40f * balanceScaleFactor)){
			return 1f;
		}else if (20f * balanceScaleFactor < remainTime && remainTime <= (30f * balanceScaleFactor)){
			return 0.8f;
		}else if (10f * balanceScaleFactor < remainTime && remainTime <= (20f * balanceScaleFactor)){
			return 0.8f;
		}else {
			return 0.5f;
		}
	}

	int GetMoleCountForGenerate(){
		// The upper bounds are exclusive, so a batch is 1 to 3 moles above 50 seconds, 2 to 3 from
		// 40 to 50, 2 to 4 from 30 to 40 and 3 to 4 below that, all scaled by balanceScaleFactor.
		if(remainTime > (50f * balanceScaleFactor)){
			return UnityEngine.Random.Range(1, 4);
		}else if (40f * balanceScaleFactor < remainTime && remainTime <= (50f * balanceScaleFactor)){
			return UnityEngine.Random.Range(2, 4);
		}else if (30f * balanceScaleFactor < remainTime && remainTime <= (40f * balanceScaleFactor)){
			return UnityEngine.Random.Range(2, 5);
		}else if (20f * balanceScaleFactor < remainTime && remainTime <= (30f * balanceScaleFactor)){
			return UnityEngine.Random.Range(3, 5);
		}else if (10f * balanceScaleFactor < remainTime && remainTime <= (20f * balanceScaleFactor)){
			return UnityEngine.Random.Range(3, 5);
		}else {
			return UnityEngine.Random.Range(3, 5);
		}
	}

	/// <summary>
	/// moles inputEvent
	/// </summary>
	/// <param name="touch">Touch.</param>
	bool Touched(TouchInputManager.TouchInfo touch){
		// Touches are ignored while paused, before GameStart and after time runs out; in every
		// case the method returns true.
		if(paused)
			return true;

		if(remainTime <= 0f)
			return true;

		// The touch's current screen position is compared with each hole's screenPos, and only the
		// nearest exposed hole within range receives Touched.
		MoleHole hole = GetMoleHoleByPos(touch.currentPos);
		if(hole != null)
			hole.Touched();
		return true;
	}
}
