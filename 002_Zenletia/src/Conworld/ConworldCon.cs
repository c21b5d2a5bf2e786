/*
 * Animates the whale, water and Con's boat on the coin stage and draws the whale's segmented
 * gauge. Initialize must run first, since every other method uses the Spine animations, boat body
 * and label it looks up. Jump plays the whale's clear animation and runs cJumping, which lifts the
 * boat, raises OnConTakePouch at the top, then lets physics drop it back. The jumping flag blocks
 * overlapping jumps until the boat lands. SetCounter writes the label and builds the gauge on its
 * first call, then updates the segments on later calls by comparing with the count stored from the
 * previous call.
 */
using UnityEngine;
using System.Collections;
using ZenleTia.Extensions;

namespace Conworld
{
	public class ConworldCon : MonoBehaviour
	{
		Spine.Unity.SkeletonAnimation whale;
		Spine.Unity.SkeletonAnimation water;
		Spine.Unity.SkeletonAnimation lights;
		Spine.Unity.SkeletonAnimation con;
		
		UILabel counter;
		
		Rigidbody2D conBoat;
		
		float _t;
		float _current;
		/// <summary>
		/// x is the boat's resting local y, replaced in Initialize with its position in the scene;
		/// y is the height the boat is lifted to at the top of a jump.
		/// </summary>
		Vector2 conHeight = new Vector2(280, 910);
		float speed = 0.5f;
		float upSpeed = 0.5f;
		float downSpeed = 1.4f;
		bool jumping;
		
		public System.Action OnConTakePouch;
		
		public void Initialize (){
			
			whale = transform.FindChild("Whale/p/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
			water = transform.FindChild("Water/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
			lights = transform.FindChild("Water/spine_light").GetComponent<Spine.Unity.SkeletonAnimation>();
            con = transform.FindChild("Whale/p/Con/p/spine").GetComponent<Spine.Unity.SkeletonAnimation>();
			conBoat = transform.FindChild("Whale/p/Con").GetComponent<Rigidbody2D>();
			counter= transform.FindChild("Whale/p/label").GetComponent<UILabel>();
			conHeight.x = conBoat.transform.localPosition.y;
		}
		
		public void Tension () {
			whale.skeleton.SetToSetupPose();
			whale.state.SetAnimation(0, "ready", true);
			
		}
		
		public void Release () {
			whale.skeleton.SetToSetupPose();
			whale.state.SetAnimation(0, "blockclear_failed", false);
			whale.state.AddAnimation(0, "idle", true, 0);
		}
		
		public void Jump (bool waterJetBlockEffect) {
			if (jumping) { return; }
			
			jumping = true;
			
			whale.skeleton.SetToSetupPose();
			whale.state.SetAnimation(0, "blockclear", false);
			whale.state.AddAnimation(0, "idle", true, 0);
			
			water.state.SetAnimation(0, "animation", false);
			
			if (waterJetBlockEffect) {
				lights.state.SetAnimation(0, "animation", false);
			}
			
			StartCoroutine(cJumping());
		}
		
		IEnumerator cJumping ( ) {
			Vector2 pos = conBoat.transform.localPosition;
			// The lift speed is the distance times 4.65, so the climb takes about 0.215 seconds
			// whatever the distance: from 280 to 910 the speed is 630 * 4.65 = 2929.5 units per
			// second. MoveTowards lands exactly on the target, which is what ends the loop.
			float speed = Mathf.Abs(conHeight.y - pos.y) * 4.65f;
			
			while (pos.y != conHeight.y){
				pos.y = Mathf.MoveTowards(pos.y, conHeight.y, Time.deltaTime * speed );
				conBoat.transform.localPosition = pos;
				yield return null;
			}
			
			if (OnConTakePouch != null) {
				OnConTakePouch();
			}
			
			yield return new WaitForSeconds(0.2f);
			conBoat.velocity = Vector2.zero;
			// Turning off kinematic mode hands the boat to the physics engine so it falls back
			// down; velocity is zeroed first so the fall starts from rest.
			conBoat.isKinematic = false;
			
			// Waits until the fall passes below the resting height, then snaps the boat back to x
			// 0 and the resting y and makes it kinematic again.
			while (conBoat.transform.localPosition.y > conHeight.x) {
				yield return null;
			}
			
			conBoat.isKinematic = true;
			conBoat.transform.SetLocalpositionX(0);
			conBoat.transform.SetLocalpositionY(conHeight.x);
			
			jumping = false;
		}
		
		public bool Jumping {get {return jumping;}}
		
		/// <summary>
		/// Sets the alpha on the root sprite of each gauge segment; before the gauge is built it
		/// does nothing.
		/// </summary>
		public void SetAlpha (float a){
			var color = Color.white;
			color.a = a;
			
			if (gauges != null) {
				foreach (var g in gauges) {
					if ((bool)g.p) {
						var sr = g.p.GetComponent<SpriteRenderer>();
						if ((bool)sr) {
							sr.color = color;
						}
					}
				}
			}
			
		}
		
		public void SetCounter(int a, int c)
		{
			// The shown count is clamped to the total, so SetCounter(5, 3) shows 3/3.
			counter.text = string.Format("{0}/{1}", Mathf.Min(a, c), c);
			// The number of segments is fixed by the first call; later calls expect the same c.
			if (!gaugeInitialized) {
				InitializeGauge(c);
			} else {
				SetGauge(a, c);
			}
		}
		
		bool gaugeInitialized;
		GaugeObjects[] gauges;
		int value;
		
		void InitializeGauge (int c) {
			gaugeInitialized = true;
			value = 0;
			Vector2 gscales = new Vector2(0.7f, 1f);
			
			if (c > 0) {
				Transform gauge = transform.FindChild("Whale/p/gauge");
				GameObject gOrigin = gauge.FindChild("0").gameObject;
				
				gauges = new GaugeObjects[c];
				float height = 0;
				for (int i = 0; i < c; ++i) {
					GaugeObjects g = new GaugeObjects();
					// Segment 0 reuses child 0, the last segment reuses child t, and the segments
					// between are clones of child 0.
					g.p = i == 0 ? gOrigin : i+1 == c ? gauge.FindChild("t").gameObject : NGUITools.AddChild(gauge.gameObject, gOrigin);
					g.fg = g.p.transform.FindChild("1").gameObject;
					g.alert1 = g.p.transform.FindChild("2").gameObject;
					g.alert2 = g.p.transform.FindChild("3").gameObject;
					g.alert3 = g.p.transform.FindChild("4").gameObject;
					if (i+1 < c) {
						g.particle = g.p.transform.FindChild("particle").gameObject;
					}
					
					// Scale grows linearly from 0.7 to 1, and each segment sits above the previous
					// one by 50 times its scale. With c = 3 the scales are 0.7, 0.85 and 1, and
					// the y positions are 0, 35 and 77.5 + 5 = 82.5.
					float scale = Mathf.Lerp(gscales.x, gscales.y, i / (c - 1f));
					g.p.transform.localScale = new Vector3(scale, scale, 1f);
					
					g.p.transform.SetLocalpositionY(height + (i + 1 == c ? 5 : 0));
					height += 50 * scale;
					g.p.name = i.ToString();
					gauges[i] = g;
				}
			}
		}
		
		/// <summary>
		/// value holds a from the previous call, so each segment can tell whether it just filled,
		/// just emptied or is unchanged.
		/// </summary>
		void SetGauge (int a, int c) {
			for (int i = 0; i < c; ++i) {
				if (a > i) {
					gauges[i].fg.GetComponent<TweenAlpha>().enabled = false;
					gauges[i].fg.GetComponent<SpriteRenderer>().color = Color.white;
					gauges[i].fg.SetActive(true);
				} else if (value > i) {
					gauges[i].fg.GetComponent<TweenAlpha>().ResetToBeginning();
					gauges[i].fg.GetComponent<TweenAlpha>().Play(true);
				}
				
				// Marks the segments filled by this call, leaving out the last one.
				if (a > i && i <= c - 2 && i >= value) {
					gauges[i].alert2.SetActive(true);
				}
				
				if (gauges[i].particle) {
					// Particles show on segments that just emptied, unless the gauge was full
					// before.
					gauges[i].particle.SetActive(a <= i && value > i && value != c);
				}
				
				if (gauges[i].alert3) {
					gauges[i].alert3.SetActive(a < value && value != c);
				}
				
				gauges[i].alert1.SetActive(a == c);
			}
			
			// After the loop, the last segment's alert2 is on only when the count is one step
			// short of full, overriding what the loop set.
			gauges[gauges.Length - 1].alert2.SetActive( a + 1 == c );
			value = a;
		}
		
		class GaugeObjects {
			public GameObject p, fg;
			public GameObject alert1, alert2, alert3;
			public GameObject particle;
		}
	}
}
