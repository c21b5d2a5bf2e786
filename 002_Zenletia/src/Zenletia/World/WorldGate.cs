/*
 * Controls the gate that leads from one world to the next: its Spine animation, sign lights,
 * effects, click collider, plane flight, and the friend pet and profile shown beside it. Init
 * places the gate, works out a mode from the user's progress and applies it through UpdateInfo,
 * which calls SetState and then adds or removes the gate effect and the collider. ChangeGateMode
 * moves a gate to a new mode at runtime. It plays either the unlock sequence or the plane flight,
 * which scrolls the world panel through WorldInitializer when the plane's Spine event fires.
 * AttachFriend and DetachFriend create and destroy the pet and profile objects under their anchor
 * nodes.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenletia.Support;
using Zenletia.Common;
using Zenletia.Model;

/// <summary>
/// 월드 대륙 이동 게이트 동작정의
/// </summary>
namespace Zenletia.World {
	public class WorldGate : MonoBehaviour {

		private const int DEFAULT_DEPTH = 200;

		// 구름아래 월드레이어에 가려지지 않기위해 레이어 깊이조정
		private const int UPPER_CLOUD_DEPTH = 400;

		/// <summary>
		/// 출입문 애니메이션
		/// </summary>
		public SkeletonAnimation spineGate;

		/// <summary>
		/// 비행기 애니메이션
		/// </summary>
		public SkeletonAnimation spinePlane;

		/// <summary>
		/// 열쇠 뭉치 모양 지시등
		/// </summary>
		public GameObject signLight0;

		/// <summary>
		/// 지시등 안에 서로 번갈아 나타나는 별 모양 지시등
		/// </summary>
		public GameObject signLight1;

		/// <summary>
		/// 비행기
		/// </summary>
		public GameObject plane;

		/// <summary>
		/// 매직 스테이지로의 초대를 가리키는 말 탑승 초대이펙트
		/// </summary>
		public GameObject stageEffect;

		/// <summary>
		/// 캐릭터의 뒷쪽에 위치한 이펙트
		/// </summary>
		public GameObject backEffect;

		/// <summary>
		/// 활주로 무빙 이펙트
		/// </summary>
		public GameObject runway;

		public BoxCollider boxCollider;

		private WorldGateEffect worldGateEffect;
		private GATE_MODE mode;
		private WorldInitializer worldInitializer;
		private Model.WorldInfo worldInfo;

		/// <summary>
		/// 친구 펫을 부착시키고 해제하는 위치노드
		/// </summary>
		public GameObject friendPos;

		/// <summary>
		/// 친구 펫연
		/// </summary>
		public GameObject friendObj;

		/// <summary>
		/// 나의 프로필을 참조하는 프로필 노드
		/// </summary>
		public GameObject profilePos;

		/// <summary>
		/// 프로필 연출개체
		/// </summary>
		public GameObject profileObj;


		/// <summary>
		/// Guards PlaySignLightAnim so that only one blink loop runs at a time.
		/// </summary>
		private bool isAnimRunning = false;

		/// <summary>
		/// Names of the Spine events raised by the plane's fly animation and matched in
		/// OnHandleEvent.
		/// </summary>
		private readonly string planeEventStartName = "map_move_start";
		private readonly string planeEventEndName = "map_move_end";
		public void Init(WorldInitializer worldInitializer, Model.WorldInfo worldInfo) {
			this.worldInitializer = worldInitializer;
			this.worldInfo = worldInfo;

			transform.localPosition = worldInfo.gatePosition.GetPosition();

			// A world below the active one is OPEN, and the active world is LOCK_ENABLE only when
			// the user is on its last stage; every other world is LOCK_DISABLE. Example: with
			// active world 3, gate 2 is OPEN and gate 4 is LOCK_DISABLE.
			int activeWorldNum = LineGameManager.instance.GetUser().activeWorld;
			if (activeWorldNum > worldInfo.num) {
				mode = GATE_MODE.OPEN;
			} else if (activeWorldNum == worldInfo.num && LineGameManager.instance.GetUser().lastStageInWorld) {
				mode = GATE_MODE.LOCK_ENABLE;
			} else {
				mode = GATE_MODE.LOCK_DISABLE;
			}

			// The shared isOpenGate flag and the last-world check both force LOCK_DISABLE, and the
			// last-world check overrides every earlier result.
			if (mode == GATE_MODE.LOCK_ENABLE && AlwaysOnMonoBehaviour<SharedData>.instance.isOpenGate) {
				mode = GATE_MODE.LOCK_DISABLE;
			}

			if(worldInfo.IsLastWorld()) {
				mode = GATE_MODE.LOCK_DISABLE;
			}

			DepthAdjust(activeWorldNum == worldInfo.num);
			UpdateInfo();
		}

		private void DepthAdjust(bool activeWorld) {
			int depth = DEFAULT_DEPTH;
			if (activeWorld) {
				// 액티브월드가 구름보다 가까우면 구름에 가려지지 않기 위해 조정
				depth = UPPER_CLOUD_DEPTH;
			}
		}

		/// <summary>
		/// Only LOCK_ENABLE keeps the gate effect and the collider; the other modes remove the
		/// effect and disable clicks.
		/// </summary>
		private void UpdateInfo() {
			SetState(mode);

			switch (mode) {
				case GATE_MODE.OPEN:
					DestoryEffect();
					boxCollider.enabled = false;
					break;
				case GATE_MODE.LOCK_ENABLE:
					AddWorldEffect();
					boxCollider.enabled = true;
					break;
				case GATE_MODE.LOCK_DISABLE:
					DestoryEffect();
					boxCollider.enabled = false;
					break;
			}
		}
		
		private void AddWorldEffect() {
			// The effect is created once and reused until DestoryEffect removes it.
			if (worldGateEffect == null) {
				var prefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>("World", "GateEffect");
				var go = NGUITools.AddChild(gameObject, prefab);

				worldGateEffect = go.GetComponent<WorldGateEffect>();
			}
		}

		private void DestoryEffect() {
			if (worldGateEffect != null) {
				// Clearing the reference lets AddWorldEffect create a fresh effect later.
				NGUITools.DestroyImmediate(worldGateEffect.gameObject);
				worldGateEffect = null;
			}
		}

		/// <summary>
		/// 오픈된 월드의 경우 월드오픈 팝업을 시도하여 출력
		/// </summary>
		public void ShowWorldOpenPopup() {
			worldInitializer.ShowWorldOpenPopup();
		}

		/// <summary>
		/// 상태를 기반으로 스파인 애니메이션에 반영한다
		/// </summary>
		/// <param name="mode"></param>
		private void SetState(GATE_MODE mode) {
			switch (mode) {
				case GATE_MODE.OPEN:
					spineGate.state.SetAnimation(0, "03_stage_nextworld", true);
					backEffect.SetActive(false);
					stageEffect.SetActive(false);
					signLight0.SetActive(false);
					signLight1.SetActive(false);
					friendPos.SetActive(false);
					profilePos.SetActive(false);
					// The plane shows only on the gate of the world just before the active one,
					// and only while isFirstNewWorld is set, which PerformGateOpenAnimation does.
					plane.SetActive(AlwaysOnMonoBehaviour<SharedData>.instance.isFirstNewWorld && worldInfo.num == LineGameManager.instance.GetUser().activeWorld -1);
					break;

				case GATE_MODE.LOCK_DISABLE:
					spineGate.state.SetAnimation(0, "01_idle", true);
					backEffect.SetActive(false);
					stageEffect.SetActive(false);
					signLight0.SetActive(false);
					signLight1.SetActive(false);
					plane.SetActive(false);
					friendPos.SetActive(false);
					profilePos.SetActive(false);
					break;

				case GATE_MODE.LOCK_ENABLE:
					spineGate.state.SetAnimation(0, "04_tiketbox_open_idle", true);
					backEffect.SetActive(true);
					stageEffect.SetActive(true);
					signLight0.SetActive(true);
					signLight1.SetActive(false);
					plane.SetActive(false);
					friendPos.SetActive(true);
					profilePos.SetActive(true);

					// Starts the blinking that alternates signLight0 and signLight1.
					StartCoroutine(PlaySignLightAnim());
					break;
			}
		}

		private void OnDisable()
		{
			// 씬의 클래스가 중지되어 있어 코루틴이 다시 시도되지 않을 수 있으니 강제적으로 종료해줌
			isAnimRunning = false;
		}

		private IEnumerator PlaySignLightAnim() {
			if (!isAnimRunning) {
				// Every 0.2 seconds signLight0 flips and signLight1 takes the opposite state,
				// until the mode leaves LOCK_ENABLE.
				while (mode == GATE_MODE.LOCK_ENABLE) {
					isAnimRunning = true;
					signLight0.SetActive(!signLight0.activeSelf);
					signLight1.SetActive(!signLight0.activeSelf);
					yield return new WaitForSeconds(0.2f);
				}

				isAnimRunning = false;
			}

			// A call made while a loop is running skips the loop and reaches this point at once,
			// turning both lights off until the running loop's next flip.
			signLight0.SetActive(false);
			signLight1.SetActive(false);
			yield return null;
		}

		/// <summary>
		/// Only OPEN and LOCK_ENABLE do anything beyond storing the mode. OPEN applies the state,
		/// waits 0.1 seconds, then waits for the whole plane flight. LOCK_ENABLE runs the unlock
		/// animation alongside and applies the state after 1 second, and SetState then starts the
		/// idle loop and the lights.
		/// </summary>
		public IEnumerator ChangeGateMode(GATE_MODE mode, GameObject target) {
			this.mode = mode;

			switch (mode) {
				case GATE_MODE.OPEN:
					UpdateInfo();
					yield return new WaitForSeconds(0.1f);
					yield return StartCoroutine(PerformGateOpenAnimation());
					break;

				case GATE_MODE.LOCK_ENABLE:
					AddWorldEffect();
					StartCoroutine(PlayUnlockAnim());

					yield return new WaitForSeconds(1f);
					UpdateInfo();
					break;
			}
		}

		private IEnumerator PlayUnlockAnim() {
			SoundManager.instance.PlaySound("se_world_gate_open");
			// The gate's clear animation plays once before the blinking and the idle loop start.
			TrackEntry tracker = spineGate.state.SetAnimation(0, "02_bossstage_clear", false);
			yield return new WaitForSpineAnimationComplete(tracker);
			StartCoroutine(PlaySignLightAnim());
			spineGate.state.SetAnimation(0, "04_tiketbox_open_idle", true);
			yield return new WaitForSeconds(0.5f);
			stageEffect.SetActive(true);
			backEffect.SetActive(true);
			yield return null;
		}

		private void OnHandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
			// The start event begins the panel scroll that follows the plane.
			if (e.Data.Name == planeEventStartName) {
				StartCoroutine(MoveWorldScroll());
			} else if (e.Data.Name == planeEventEndName) {
			}
		}

		private IEnumerator PerformGateOpenAnimation() {
			// Marks the new-world flight in shared data; SetState reads this flag to decide
			// whether an OPEN gate shows its plane.
			AlwaysOnMonoBehaviour<SharedData>.instance.isFirstNewWorld = true;
			boxCollider.enabled = false;

			// 월드 변경시 이펙트 제거
			DestoryEffect();
			plane.SetActive(true);
			runway.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			SoundManager.instance.PlaySound("se_world_move");
			// The plane's Spine state may not exist yet right after activation.
			while (spinePlane.state == null) {
				yield return null;
			}

			// The handler is attached before the fly animation starts so that its map_move_start
			// event is caught.
			spinePlane.state.Event += new Spine.AnimationState.EventDelegate(OnHandleEvent);
			TrackEntry tracker = spinePlane.state.SetAnimation(0, "fly", false);
			// Fixed wait for the flight before the runway effect is turned off.
			yield return new WaitForSeconds(3.8f);
			runway.SetActive(false);
			yield break;
		}

		private IEnumerator MoveWorldScroll() {
			var totalSec = 1.65f;
			var fmu = 100f;
			var totalMoveY = 800f;
			var totalMoveX = -32f;
			// Each step moves the plane 8 up and 0.32 left and scrolls the world panel 12 down,
			// once every 0.0165 seconds; the two-argument Vector3 sets z to 0. Starting from y 0,
			// the plane reaches 800 after 100 steps, roughly 1.65 seconds or longer when frames
			// are slower, and the panel moves 1200 in total.
			while (plane.transform.localPosition.y < totalMoveY) {
				plane.transform.localPosition = new Vector3(plane.transform.localPosition.x + totalMoveX / fmu,
				                                            plane.transform.localPosition.y + totalMoveY / fmu);
				worldInitializer.panelScrollView.MoveRelative(new Vector3(0, -12f, 0));
				yield return new WaitForSeconds(totalSec / fmu);
			}

			yield return new WaitForSeconds(1f);
		}

		/// <summary>
		/// 루트 하위에 친구 펫을 붙이거나 탈부착
		/// </summary>
		/// <returns></returns>
		public GameObject AttachFriend()
		{
			// The friend comes from the equipped pet; having no pet or an empty id counts as
			// having no friend.
			string friendId = null;
			var me = LineGameManager.instance.GetUser().GetEquipPet();
			if (me != null) {
				friendId = me.friendId;
			}

			if (string.IsNullOrEmpty(friendId) == false)
			{

				// The pet object is created once and reused, so later calls only update which
				// friend it shows.
				if (!friendObj)
				{
					var friendPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "StageFriendsPet");
					if (friendPrefab)
					{
						friendObj = NGUITools.AddChild(friendPos, friendPrefab);
						friendObj.AddComponent<StageFriendsPet>();
					}
				}

				StageFriendsPet stageFriendsPet = friendObj.GetComponent<StageFriendsPet>();
				if (stageFriendsPet) {
					stageFriendsPet.SetFriend(friendId, null);
					friendPos.SetActive (true);
				}

			}
			else
			{
				// With no friend, the existing pet object is kept but its friend is removed.
				if (friendObj)
				{
					StageFriendsPet stageFriendsPet = friendObj.GetComponent<StageFriendsPet>();

					if (stageFriendsPet) {
						stageFriendsPet.RemoveFriend ();
					}
				}
			}
				
			// The profile is set up only when it is created; an existing profile object is left as
			// it is.
			if (!profileObj)
			{
				var profilePrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_UI, "MyProfile");
				profileObj = NGUITools.AddChild(profilePos, profilePrefab);

				if (profileObj && profileObj.GetComponent<MyProfileItem>() == null) { 
					profileObj.AddComponent<MyProfileItem>();
				}

				profileObj.GetComponent<MyProfileItem> ().Init ();
				profileObj.SetActive (true);
				profileObj.GetComponent<MyProfileItem> ().ShowEffect (true);
			}


			// May be null when no pet object has been created.
			return friendObj;
		}

		public void DetachFriend()
		{
			// Both objects are destroyed and their references cleared, so the next AttachFriend
			// builds them again.
			if (friendObj != null) {
				GameObject.Destroy(friendObj);
				friendObj = null;
			}

			if (profileObj != null) {
				GameObject.Destroy(profileObj);
				profileObj = null;
			}

		}
	}
}
