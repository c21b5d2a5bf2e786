/*
 * A pouch hangs from the rope by a HingeJoint2D. Its place along the rope is a 0-1 value _t that
 * Anchoring turns into a rope body and an x offset on it. The type picks the visible pocket
 * variant and mass, and the glow and double methods change it in place. Taken plays the pickup
 * effect and destroys the object after 1 s.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

namespace Conworld{
	public class ConworldPiratePouch : MonoBehaviour
	{
		private List<Rigidbody2D> ropeAnchors;
		
		private HingeJoint2D anchor;
		private SkeletonAnimation spineTaken;

		private float _t = 1;
		private bool doublePouch =false;

		[UnityEngine.SerializeField]
		private PouchType pouchType = PouchType.Normal;

		/*==================================================== public */
		public void Initialize(PouchType type, List<Rigidbody2D> a, float initialPosition = 1f){
			pouchType = type;
			SetPouch(type);
			spineTaken = transform.FindChild("effect/taken").GetComponent<SkeletonAnimation>();
			anchor = GetComponent<HingeJoint2D>();

			ropeAnchors = a;

			// Only curIndex is used here: 5 anchors and position 0.5 give 2.0, so the pouch starts
			// at anchor 2's world position, shifted 25 right and 25 down, before MoveAbsolute
			// hooks it on.
			float curPos = Mathf.Clamp01(initialPosition)*(ropeAnchors.Count-1);
			int curIndex = Mathf.FloorToInt(curPos);
			float delta = -30f + 60f*Mathf.Clamp01(curPos - curIndex);

			transform.position = ropeAnchors[curIndex].transform.position;
			transform.localPosition = new Vector3(transform.localPosition.x+25, transform.localPosition.y-25, 0);

			MoveAbsolute(initialPosition);
			gameObject.SetActive(true);
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			GetComponent<Rigidbody2D>().angularVelocity = 0f;
		}
		private void SetPouch(PouchType type){

			string sub = string.Empty;
			float mass = 0f;
			// Normal uses mass 3 and variant v1, Glow 5 and v2, and WaterBomb 4 and v3; only the
			// pocket child named by the variant stays active.
			switch(type){
			case PouchType.Glow:
				mass = 5f;
				sub = "v2";
				break;
			case PouchType.WaterBomb:
				mass = 4f;
				sub = "v3";
				break;
			default:
				mass = 3f;
				sub = "v1";
				break;
			}

			Transform tr = transform.FindChild("pocket");
			foreach(Transform v in tr){
				v.gameObject.SetActive(v.name == sub);
			}
			transform.FindChild("pocket").GetComponent<Rigidbody2D>().mass = mass;
			tr = transform.FindChild("clone");
			// A doubled pouch's clone is rebuilt from the updated pocket so it shows the same
			// variant.
			if(tr && doublePouch){
				Destroy(tr.gameObject);
				NGUITools.AddChild(gameObject, transform.FindChild("pocket").gameObject).name = "clone";
			}

		}
		public void Taken(){
			transform.FindChild("hook").gameObject.SetActive(false);
			transform.FindChild("pocket").gameObject.SetActive(false);
			Transform tr = transform.FindChild("clone");
			if(tr) Destroy(tr.gameObject);

			GetComponent<Rigidbody2D>().isKinematic = true;
			anchor.enabled = false;

			if(pouchType == PouchType.WaterBomb)
				ShowSpineEffect("water");
			else
				spineTaken.state.SetAnimation(0, pouchType == PouchType.Normal?"clear_eff_gold":"clear_eff_silver", false);
			AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_world_jem");
			Invoke("DestroyObject", 1f);
		}

		private void ShowSpineEffect(string name){
			Transform t = transform.FindChild("effect/"+name);
			if(t) t.gameObject.SetActive(true);
		}

		private void DestroyObject(){
			Destroy(gameObject);
		}

		public bool DoublePouch{get{return doublePouch;}}
		public void MakePouchGlow(){
			if(pouchType == PouchType.Normal) return;
			pouchType = PouchType.Glow;
			SetPouch(pouchType);
			ShowSpineEffect("change");
		}
		public void MakePouchDouble(){
			// Water bombs are never doubled, and a pouch doubles only once.
			if(pouchType == PouchType.WaterBomb) return;
			if(!doublePouch){
				doublePouch = true;
				NGUITools.AddChild(gameObject, transform.FindChild("pocket").gameObject).name = "clone";
				ShowSpineEffect("double");
			}
		}
		public float MoveRelative(float t){
			return MoveAbsolute(_t + t);
		}
		public float MoveAbsolute(float t){
			_t = t;
			Anchoring();
			return _t;
		}
		public float T{get{return _t;}}
		public PouchType PouchType{get{return pouchType;}}
		/*==================================================== private */
		private void Anchoring(){
			if(ropeAnchors != null){
				// Uses Count rather than Count-1, so each anchor covers a band. With 5 anchors, T
				// 0.5 gives anchor 2 at offset 0, T 0 gives anchor 0 at -30, and T 1 clamps to
				// anchor 4 at +30.
				float curPos = Mathf.Clamp01(_t)*ropeAnchors.Count;
				int curIndex = Mathf.Clamp(Mathf.FloorToInt(curPos),0, ropeAnchors.Count-1);
				float delta = -30f + 60f*Mathf.Clamp01(curPos - curIndex);

				anchor.connectedBody = ropeAnchors[curIndex];
				anchor.connectedAnchor = new Vector2(delta, 0);
			}
		}
	}
}
