/*
 * Drives an in-game treasure chest through its Animator states. InitializeChest collects child
 * references, tints the sparkle particle and swaps the chest atlas by box type, so it must run
 * before the play, unlock and open methods that use those references. Each of those methods sets
 * isPlayingAnimation. Any animation event relayed by AnimationEventReceiver clears it, which ends
 * the wait loops in the coroutine versions; those then destroy the chest. The ChestUnlocked event
 * also runs the callback stored by UnlockChest, and Update speeds up the gem sprite animation
 * while it is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;
using Zenletia.Common;
using Spine.Unity;

/////////////////////////////////////////////////////////////////
public class IngameTreasureChest : MonoBehaviour {

	private Animator animationController = null;
	private AnimationEventReceiver eventReceiver = null;
	private UISpriteAnimation spriteAnimation = null;
	private bool isPlayingAnimation = false;
	private UIAtlas parentAtlas = null;
	private UISprite spriteChest = null;
	private UISprite spriteChestLid = null;
	private ParticleSystem colorParticle = null;
	private System.Action onChestUnlockCompleteHandler = null;

	private static Dictionary<string, int> chestMaterialQueue;

	/// <summary>
	/// Starts at 5 and grows by 5 per second in Update until it reaches gemSpinFPSMax, so the gem
	/// reaches 30 fps after about 5 seconds of enabled play.
	/// </summary>
	private float gemSpinFPS = 5.0f;
	private float gemSpinFPSMax = 30.0f;

	////////////////////////////////////////////////////////////
	private void GetRefObject()
	{
		// Every lookup uses a fixed child path under AnimationRoot. A missing child makes the
		// GetComponent call that follows it throw.
		Transform animationRoot = transform.Find("AnimationRoot");

		animationController = animationRoot.GetComponent<Animator>();
		eventReceiver = animationController.gameObject.GetComponent<AnimationEventReceiver>();
		// Each call subscribes again, so calling InitializeChest twice runs OnAnimationTrigger
		// twice per event.
		eventReceiver.OnAnimationTrigger += OnAnimationTrigger;

		spriteAnimation = animationRoot.Find("ChestLid/Gem").GetComponent<UISpriteAnimation>();
		spriteChest = animationRoot.Find("Chest").GetComponent<UISprite>();
		spriteChestLid = animationRoot.Find("ChestLid").GetComponent<UISprite>();

		colorParticle = animationRoot.Find("Effect/sparke").GetComponent<ParticleSystem>();
		parentAtlas = spriteChest.atlas;
	}

	////////////////////////////////////////////////////////////
	private void OnAnimationTrigger(AnimationEvent e)
	{
		// The flag is cleared for any event before the switch, so event names not listed below
		// also end a wait loop.
		isPlayingAnimation = false;

		switch(e.stringParameter)
		{
			case "ChestUnlocked":
				if(onChestUnlockCompleteHandler != null)
				{
					// The handler stays stored after it runs, so a later ChestUnlocked event calls
					// it again.
					onChestUnlockCompleteHandler();		
				}
			break;

			case "OpenComplete":
			break;

			case "AppearComplete":
			break;

			case "Disappeared":
			break;
		}
	}

	////////////////////////////////////////////////////////////
	public void InitializeChest(TreasureBoxType type)
	{
		// 참조 셋업
		GetRefObject();

		// 텍스처 / 마테리얼 설정
		string chestAtlasName = null;
		// The red default is always overwritten, because default shares the bronze branch.
		Color materialColor = Color.red;

		switch(type)
		{
			case TreasureBoxType.GOLD:
				chestAtlasName = "TresureChestGoldAtlas";
				// Components are written on a 0–255 scale and divided by 255 to fit Unity's 0–1
				// Color range.
				materialColor = new Color(255.0f / 255.0f, 0.0f, 174.0f / 255.0f);
			break;

			case TreasureBoxType.SILVER:
				chestAtlasName = "TresureChestSilverAtlas";
				materialColor = new Color(0.0f, 2.0f / 255.0f, 255.0f / 255.0f);
			break;

			case TreasureBoxType.BRONZE: default:
				chestAtlasName = "TresureChestBronzeAtlas";
				materialColor = new Color(94.0f / 255.0f, 23.0f / 255.0f, 19.0f / 255.0f);
			break;
		}

		// 파티클 색상 변경
		colorParticle.GetComponent<Renderer>().material.SetColor("_TintColor", materialColor);

		// 아틀라스 전환 (동적 로딩)
		GameObject atlasObject = AssetBundleManager.instance.LoadFrom<GameObject>("Ingame", chestAtlasName);

		// If the bundle load returns nothing, the sprites keep their current atlas.
		if(atlasObject)
		{
			// NGUI redirects every sprite that uses parentAtlas to the loaded atlas, so other
			// sprites that reference the same atlas switch as well.
			parentAtlas.replacement = atlasObject.GetComponent<UIAtlas>();
		}
	}

	////////////////////////////////////////////////////////////
	public void PlayIdleAnimation()
	{
		// 대기 애니메이션
		gameObject.SetActive(true);

		// IngameChest_Idle에는 애니메이션 트리거가 없기에 수동으로 비활성화함.
		spriteAnimation.enabled = false;

		// 재생 시작.
		isPlayingAnimation = true;
		animationController.Play("IngameChest_Idle");
	}

	////////////////////////////////////////////////////////////
	public IEnumerator PlayDisappearAnimation()
	{
		// 뽀-용 하고 사라지는 애니메이션
		gameObject.SetActive(true);

		// 재생 시작.
		isPlayingAnimation = true;
		animationController.Play("IngameChest_JumpDisappear");

		// Waits one frame at a time until an animation event clears the flag. If the clip fires no
		// event, the chest is never destroyed.
		while(isPlayingAnimation)
			yield return null;

		Destroy(gameObject);
	}

	////////////////////////////////////////////////////////////조각 모음
	public void UnlockChest(System.Action onChestUnlockComplete)
	{
		onChestUnlockCompleteHandler = onChestUnlockComplete;

		// 재생 시작.
		isPlayingAnimation = true;
		animationController.Play("IngameChest_Unlock");

		// 이 애니메이션에서만 보석 점멸 애니메이션을 재생시킴.
		spriteAnimation.enabled = true;
	}

	////////////////////////////////////////////////////////////실제 연출
	public IEnumerator PlayIngameTreasureAnimation()
	{
		// 솨라라라락 하고 펼쳐지는 인게임 전용의 화려한 애니메이션...이었는데 ㅠㅠ 걍 나타나고 사라짐.
		gameObject.SetActive(true);

		// 재생 시작.
		isPlayingAnimation = true;
		animationController.Play("IngameChest_Appear");

		while(isPlayingAnimation)
			yield return null;

		Destroy(gameObject);
	}

	////////////////////////////////////////////////////////////[Event]
	public void OpenChest()
	{
		// 스프라이트랑 상자뚜껑의 depth를 max로...
		spriteChest.depth = 900;
		// Both sprites go to depth 900 so they draw above lower-depth widgets during the open
		// animation.
		spriteChestLid.depth = 900;

		// 재생 시작.
		isPlayingAnimation = true;
		animationController.Play("IngameChest_Open");
	}

	private void Update()
	{
		// spriteAnimation stays null until InitializeChest runs, so the check also covers frames
		// before initialization.
		if(spriteAnimation && spriteAnimation.isActiveAndEnabled)
		{
			// Example at 60 fps: each frame adds about 0.083, and CeilToInt turns 5.08 into 6 fps.
			gemSpinFPS = Mathf.Clamp(gemSpinFPS + Time.deltaTime * 5.0f, 0.0f, gemSpinFPSMax);
			spriteAnimation.framesPerSecond = Mathf.CeilToInt(gemSpinFPS);
		}
	}
}

// 모델 정보
public class IngameTreasureChestModels
{
}
