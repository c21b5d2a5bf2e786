/*
 * Spawns and drives a Spine-animated friend character loaded from the friends asset bundle. Create
 * or CreateUserPet instantiates the prefab and calls Initialize, which finds the "spine" child,
 * picks the action animation and builds the two shared template materials. SetShader then gives
 * each friend its own copy of one template, chosen by the Noise flag. RestoreFriend and
 * SyncPetFriend swap the skeleton in place while keeping this object's scale, sorting and layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Model;
using ZenleTia.Extensions;

public class Friend : MonoBehaviour {
	private const string noiseShader = "2DxFX/Standard/Color";

	public Spine.Unity.SkeletonAnimation spine;
	private string actionAnimationName = "move";

	/// <summary>
	/// Only GetDefaultRandomFriendId reads this pool.
	/// </summary>
	private static string[] defaultFriendIds = { "A-1", "F-1", "J-1", "M-1", "N-1", "R-1", "T-1" };

	private string ownerMid;
	private string code;
	private bool noised;
	private float height;
	private bool pivotBottom = true;
	private bool doingAction = false;

	/// <summary>
	/// Templates shared by every Friend, built once by the first Initialize. The per-instance
	/// copies below carry each renderer's own texture.
	/// </summary>
	private static Material noiseMaterial;
	private static Material skeletonMaterial;

	private Material noiseMaterialInstance;
	private Material skeletonMaterialInstance;

	/// <summary>
	/// Returns null when there is no user, no equipped pet, or the pet has an empty friendId.
	/// </summary>
	public static Friend CreateUserPet(GameObject parent) {
		User user = Zenletia.Support.LineGameManager.instance.GetUser();
		if (user != null && user.GetEquipPet() != null && !string.IsNullOrEmpty(user.GetEquipPet().friendId)) {
			return Create(user.GetEquipPet().friendId, parent);
		}

		return null;
	}

	/// <summary>
	/// Returns null when the bundle has no object for the code. The Friend component is added when
	/// the prefab lacks one, so Initialize always runs on a valid instance.
	/// </summary>
	public static Friend Create(string friendCode, GameObject parent, string mid = null) {
		string friendSkeletonName = string.Format("Friends_{0}", friendCode);

		GameObject obj = AssetBundleManager.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.FRIENDS, friendSkeletonName, parent);
		if (obj) {
			Friend friend = obj.GetComponent<Friend>();
			if (!friend) {
				friend = obj.AddComponent<Friend>();
			}

			friend.Initialize(friendCode, mid);
			return friend;
		}

		return null;
	}

	/// <summary>
	/// Loads the new skeleton as a sibling, steals its "spine" child, then destroys the rest of the
	/// loaded object. The child is moved under this transform before its old root is destroyed, so
	/// it survives. Clearing the material instances makes the next SetShader build copies with the
	/// new texture.
	/// </summary>
	public void RestoreFriend(string friendCode, string mid) {
		string friendSkeletonName = string.Format("Friends_{0}", friendCode);

		GameObject obj = AssetBundleManager.instance.GetObjectInstance(AssetBundleManager.ASSET_BUNDLES.FRIENDS, friendSkeletonName, gameObject.transform.parent.gameObject);
		if (obj != null && spine != null) {
			MeshRenderer renderer = spine.GetComponent<MeshRenderer>();
			if (renderer != null) {
				Friend requestObj = obj.GetComponent<Friend>();
				if (requestObj == null) {
					requestObj = obj.AddComponent<Friend>();
				}

				requestObj.Initialize(friendCode, mid);
				requestObj.Scale = Scale;
				requestObj.SetSortingLayer(renderer.sortingLayerName);
				requestObj.SetSortingOrder(renderer.sortingOrder);
				requestObj.SetLayer(LayerMask.LayerToName(gameObject.layer));
				GameObject.Destroy(spine.gameObject);
				obj.transform.FindChild("spine").parent = this.transform;
				spine = requestObj.spine;
				actionAnimationName = requestObj.actionAnimationName;
				noiseMaterialInstance = null;
				skeletonMaterialInstance = null;
				doingAction = false;

				GameObject.Destroy(requestObj.gameObject);
				code = friendCode;
			}
		}
	}

	/// <summary>
	/// The default "move" stays unless an animation named exactly "idle" or "Move" exists; the
	/// first match wins. A null or empty mid keeps any owner set earlier.
	/// </summary>
	public void Initialize(string friendCode, string mid) {
		code = friendCode.ToUpper();

		if (!string.IsNullOrEmpty(mid)) {
			ownerMid = mid;
		}

		spine = transform.FindChild("spine").GetComponent<Spine.Unity.SkeletonAnimation>();
		Spine.ExposedList<Spine.Animation> animations = spine.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations;
		foreach (var anim in animations.Items) {
			if (anim.Name == "idle" || anim.Name == "Move") {
				actionAnimationName = anim.Name;
				break;
			}
		}

		noiseMaterialInstance = null;
		skeletonMaterialInstance = null;

		if (noiseMaterial == null) {
			CreateNoiseMaterial();
		}

		if (skeletonMaterial == null) {
			CreateSkeletionMaterial();
		}
	}

	public string FriendCode {
		get { return code; }
	}

	public void SetSortingLayer(string sortingLayerName) {
		MeshRenderer renderer = spine.GetComponent<MeshRenderer>();
		if (renderer) {
			renderer.sortingLayerName = sortingLayerName;
		}
	}

	public void SetSortingOrder(int sortingOrder) {
		MeshRenderer renderer = spine.GetComponent<MeshRenderer>();
		if (renderer) {
			renderer.sortingOrder = sortingOrder;
		}
	}

	public void SetLayer(string layerName) {
		int layer = LayerMask.NameToLayer(layerName);

		gameObject.layer = layer;

		// Only direct children are changed; deeper descendants keep their layer.
		foreach (Transform child in transform) {
			child.gameObject.layer = layer;
		}
	}

	// 투명도
	public float Alpha {
		get { return spine.skeleton.A; }
		set { spine.skeleton.A = value; }
	}

	// 부드럽게 나타나기
	public void AppearSmoothly(float speed) {
		if (gameObject.activeInHierarchy) {
			StartCoroutine(cAppearSmoothly(speed));
		}
	}

	/// <summary>
	/// Alpha rises from 0 by deltaTime * speed each frame. With speed 2 it reaches 1 after about
	/// half a second. Clamp01 makes the last step exactly 1, which ends the loop.
	/// </summary>
	private IEnumerator cAppearSmoothly(float speed) {
		float value = 0.0f;
		while (value < 1.0f) {
			value = Mathf.Clamp01(value + Time.deltaTime * speed);
			Alpha = value;
			yield return null;
		}
	}

	// 크기
	public float Scale {
		get {
			return this.transform.localScale.x;
		}
		set {
			// Z stays 1 and the getter reads only x, so the scale is treated as uniform in 2D.
			this.transform.localScale = new Vector3(value, value, 1.0f);
		}
	}

	// 노이즈 적용하기
	public bool Noise {
		get {
			return noised;
		}
		set {
			noised = value;
			SetShader();
		}
	}

	IEnumerator Start() {
		// 한 프레임 기다린 후에 shader를 세팅해줍니다.
		yield return new WaitForEndOfFrame();

		SetShader();
	}

	/// <summary>
	/// The instance is made even while Noise is off, so the colour shows once noise is turned on.
	/// </summary>
	public void SetNoiseColor(Color c) {
		CreateNoiseMaterialInstance();
		if (noiseMaterialInstance != null) {
			noiseMaterialInstance.SetColor("_ColorX", c);
		}
	}

	void CreateNoiseMaterialInstance() {
		if (noiseMaterialInstance == null) {
			Renderer renderer = spine.GetComponent<MeshRenderer>();
			Texture texture = renderer.material.mainTexture;
			// The copy takes the texture currently on the renderer. Reading renderer.material
			// gives this renderer its own material.
			noiseMaterialInstance = new Material(noiseMaterial);
			noiseMaterialInstance.mainTexture = texture;
		}
	}

	public void SetShader() {
		if (spine == null) {
			return;
		}

		Renderer renderer = spine.gameObject.GetComponent<MeshRenderer>();
		// If the noise template was never made, a noised friend falls back to the skeleton
		// material.
		if (noised && noiseMaterial != null) {
			if (noiseMaterialInstance == null) {
				CreateNoiseMaterialInstance();
			}
			renderer.material = noiseMaterialInstance;
		} else {
			if (skeletonMaterialInstance == null) {
				Texture texture = renderer.material.mainTexture;
				skeletonMaterialInstance = new Material(skeletonMaterial);
				skeletonMaterialInstance.mainTexture = texture;
			}
			renderer.material = skeletonMaterialInstance;
		}
	}

	// 클릭처리
	public void SetOnClickFriend(System.Action<Friend> action) {
		if (gameObject.GetComponent<BoxCollider>() == null) {
			CreateCollider();
		}

		UIEventListener listener = UIEventListener.Get(gameObject);
		// Every call adds another handler, and only the press-down event (p true) fires the
		// action.
		listener.onPress += delegate (GameObject go, bool p) {
			if (p == true && action != null) {
				action(this);
			}
		};
	}

	private void CreateCollider() {
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size = new Vector3(150f, 200f);
		collider.center = new Vector3(0f, 150.0f);
		collider.isTrigger = true;

		// UIEventListener가 작동하려면 widget이 있어야 한다.
		UIWidget widget = gameObject.AddComponent<UIWidget>();
		widget.depth = 200;
	}

	private void CreateNoiseMaterial() {
		noiseMaterial = new Material(Shader.Find(noiseShader));

		noiseMaterial.SetColor("_Color", Color.white);
		noiseMaterial.SetColor("_ColorX", new Color(0.3764706f, 0.3137255f, 0.26666668f, 1f));
		noiseMaterial.SetFloat("_Alpha", 0f);

		noiseMaterial.renderQueue = 3000;
	}

	private void CreateSkeletionMaterial() {
		skeletonMaterial = new Material(Shader.Find("Spine/Skeleton"));

		skeletonMaterial.renderQueue = 3000;
	}

	// 그림의 중심점 위치 변경시키기
	public void ChangePivotPoint(bool bottom = true) {
		pivotBottom = bottom;

		if (pivotBottom) {
			// The bottom pivot is local y 0. For the centre pivot the height is measured once and
			// cached. A height of 200 puts the spine at y -100.
			spine.transform.SetLocalpositionY(0);
		} else {
			if (height <= 0.0f) {
				CalculateHeight();
			}
			spine.transform.SetLocalpositionY(-height * 0.5f);
		}
	}

	// 화면에 나타나기
	public void Appear() {
	}

	// 친구 기본동작 취하기
	public void DoAction(float delay = 0.0f) {
		// StartCoroutine runs DoDefaultAction up to its first yield at once, so doingAction is
		// already true when a second call in the same frame checks it.
		if (doingAction) {
			return;
		}

		if (gameObject.activeInHierarchy) {
			StartCoroutine(DoDefaultAction(delay));
		}
	}

	// 동작을 멈추고 기본 위치로 돌아가기
	public void StopAction() {
		// The running coroutine is not stopped here. It still resets the pose and clears the flag
		// when it ends.
		if (spine != null) {
			spine.skeleton.SetToSetupPose();
		}

		doingAction = false;
	}

	private IEnumerator DoDefaultAction(float delay) {
		// With no spine the flag is never set and the coroutine ends at once.
		if (spine != null) {
			doingAction = true;

			if (delay > 0.0f) {
				// 입력한 딜레이시간만큼 기다려준다.
				yield return new WaitForSeconds(delay);
			}

			// Plays once on track 0 without looping. After it completes, the pose is held for 0.5
			// s and then reset.
			Spine.TrackEntry tracker = spine.state.SetAnimation(0, actionAnimationName, false);
			yield return new Spine.Unity.WaitForSpineAnimationComplete(tracker);

			yield return new WaitForSeconds(0.5f);
			spine.skeleton.SetToSetupPose();

			doingAction = false;
		}
	}

	private void CalculateHeight() {
		// The world-space bounds height is turned into the spine's parent local space, to match the
		// local position set in ChangePivotPoint.
		Vector3 ts = spine.transform.parent.InverseTransformVector(0f, spine.GetComponent<MeshRenderer>().bounds.size.y, 0f);
		height = ts.y;
	}

	public static string GetDefaultRandomFriendId() {
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
		// be picked.
		return defaultFriendIds[Random.Range(0, defaultFriendIds.Length)];
	}

	public void SyncPetFriend(string mid, string petCode) {
		// Swaps only when this friend belongs to mid and shows a different code. FriendCode was
		// upper-cased by Initialize, so petCode is compared as given, case-sensitively.
		if (!string.IsNullOrEmpty(ownerMid) && !string.IsNullOrEmpty(mid) && !string.IsNullOrEmpty(petCode) && mid == ownerMid && FriendCode != petCode) {
			RestoreFriend(petCode, ownerMid);
		}
	}
}
