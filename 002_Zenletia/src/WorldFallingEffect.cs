using Zentazo;
using System.Collections;
using Zenletia.Support;
using Zenletia.World;
using UnityEngine;

/// <summary>
/// 월드 하늘 아래 배경에 유동적 이펙트를 관리하는 컴포넌트
/// </summary>
public class WorldFallingEffect : MonoBehaviour
{
	/// <summary>
	/// 원본 오브젝트의 배경 이펙트 연출기능
	/// </summary>
	public WorldFallingEffectType originObjectEffectType;

	/// <summary>
	/// 씬 시작과 함께 배경을 출력여부
	/// </summary>
	public bool applyOnAwake = false;
	
	/// <summary>
	/// Runs as a coroutine so it can wait until WorldInitializer exists before registering.
	/// </summary>
	private IEnumerator Start ()
	{
		if (applyOnAwake) {
			if (originObjectEffectType != WorldFallingEffectType.CHECK_AND_HIDE && originObjectEffectType != WorldFallingEffectType.NONE) {
				// 강제
				SetFallingEffect(originObjectEffectType);	

				while(WorldInitializer.instance == null) {
					yield return null;
				}

				WorldInitializer.instance.worldFallingEffects.Add(this);
			}
			// Left active only while the global effect type is NONE; otherwise this object is
			// hidden even after loading its effect.
			gameObject.SetActive(AlwaysOnMonoBehaviour<SharedData>.instance.globalWorldFallingEffectType == WorldFallingEffectType.NONE);
		}
	}

	/// <summary>
	/// 에셋번들에서 불러온 프리팹을 인스턴싱하여 클래스 하위애 부착한다
	/// </summary>
	/// <param name="type">에셋번들 내에 프리팹 이름으로 참조된다</param>
	public void SetFallingEffect(WorldFallingEffectType type)
	{
		// 강제로 끔
		if (type == WorldFallingEffectType.NONE) {
			gameObject.SetActive(false);
		}
		else {

			// 에셋번들에서 에셋을 불러옴
			var assetPref = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.WORLD_BACKGROUND, type.ToString().ToLower());
			if (assetPref != null) {
				// Every call adds another child, so calling twice gives two effects.
				NGUITools.AddChild(gameObject, assetPref);
			}
			// 없으면 숨깁니다
			else {
				Zentazo.Logger.LogError("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@         NO ASSET!!!!!!!", null);	
				gameObject.SetActive(false);	
			}
		}
	}
}
