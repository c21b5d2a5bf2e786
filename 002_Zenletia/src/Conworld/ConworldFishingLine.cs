/*
 * Runs a scrolling rope that carries pouches toward the whale. Awake takes the active child
 * transforms as rope anchors and sizes the LineRenderer. Update redraws the line through them and,
 * while the board is playing and not paused, starts ScrollLine every pouchTick seconds. Initialize
 * must run first: it loads the pouch prefab and hangs three pouches at T 0.25, 0.5 and 0.75.
 * ScrollLine spawns a pouch at the entry end and shifts everything by pouchGap until one sits at
 * the whale's slot; GetPouch hands that pouch out and scrolls again. The scrolling flag stops
 * scrolls from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenletia.Support;

namespace Conworld{
	public enum PouchType
	{
		Normal,
		Glow,
		WaterBomb
	}
	public class ConworldFishingLine : MonoBehaviour
	{
		private const float scrollSpeed = 0.3f;
		private const int initialPocketCount = 3;


		private LineRenderer lineRenderer;
		private List<Transform> ropeAnchors;
		private List<Rigidbody2D> ropeRigidbody;

		private List<ConworldPiratePouch> pouches;

		private GameObject pouchParent;
		private GameObject pouchPrefab;

		private bool scrolling;
		private float lineOffset;

		private float pouchDelay;
		private float pouchGap = 0.25f;
		private float pouchTick = 4f;
		private bool paused = false;

		private enum ScrollDirection{RightToLeft,LeftToRight}
		private int whaleIndex = 1;

		private int waterbombCount;

		private ScrollDirection direction;


		/// <summary>
		/// Glow and Normal are drawn with equal weight; WaterBomb comes only from the countdown in
		/// CreatePouch.
		/// </summary>
		private List<KeyValuePair<float, PouchType>> prob =
			new List<KeyValuePair<float, PouchType>>()
			{
				new KeyValuePair<float, PouchType>(0.5f, PouchType.Glow),
				new KeyValuePair<float, PouchType>(0.5f, PouchType.Normal)
			};
		/*==================================================== public */


		/*==================================================== private */
		private void Awake(){
			if(ropeAnchors == null) ropeAnchors = new List<Transform>();
			if(ropeRigidbody == null) ropeRigidbody = new List<Rigidbody2D>();
			ropeAnchors.Clear();
			ropeRigidbody.Clear();
			// Only direct, active children become anchors, so the vertex count matches the
			// positions Update sets.
			foreach(Transform t in transform){
				if(t.gameObject.activeSelf){
					ropeAnchors.Add(t);
					ropeRigidbody.Add(t.GetComponent<Rigidbody2D>());
				}
			}
			lineRenderer = GetComponent<LineRenderer>();
			lineRenderer.SetVertexCount(ropeAnchors.Count);
			lineRenderer.sortingLayerName = "Top";
			lineRenderer.sortingOrder = 500;
		}

		private IEnumerator ScrollLine(ScrollDirection d){
			if(!scrolling){
				scrolling = true;

				do{
					float amount = pouchGap;
					// RightToLeft (factor 1) spawns at T 1 and lowers every T, dropping pouches at
					// 0.01 or below; LeftToRight spawns at 0 and drops them at 0.99 or above.
					float factor = d == ScrollDirection.RightToLeft?1f:-1f;
					float newPouchPotision = 0.01f;
					//IF most left, pocket at most right
					CreatePouch(d == ScrollDirection.RightToLeft?1f:0f);

					AlwaysOnMonoBehaviour<SoundManager>.instance.Play("se_treasure_open_2");
					while(amount > 0f){
						float offset = Time.deltaTime * scrollSpeed;
						// Clamping to the remaining amount makes each pass move exactly pouchGap;
						// for example, 0.25 takes about 50 frames at 60 fps (0.005 per frame).
						offset = Mathf.Min(amount, offset);
						lineOffset = (lineOffset + offset * factor) % 1f;
						lineRenderer.material.SetTextureOffset("_MainTex", new Vector2(lineOffset, 0));
						
						// A copy is iterated because pouches are removed inside the loop.
						ConworldPiratePouch[] ps = pouches.ToArray();
						foreach(ConworldPiratePouch p in ps){
							float positionT = p.MoveRelative(-(offset*factor));
							if(d == ScrollDirection.RightToLeft?(positionT <= 0.01f):(positionT >= 0.99f)){
								pouches.Remove(p);
								Destroy(p.gameObject);
							}
						}
						amount -= offset;
						yield return null;
					}
				}while(GetCenterPouch() == null);
				// Restarts the timer so the next timed scroll comes a full pouchTick after this
				// one ends.
				pouchDelay = pouchTick;
				scrolling = false;
			}
		}
		private void Update(){
			if(ropeAnchors != null) for(int i=0;i<ropeAnchors.Count;++i){
				lineRenderer.SetPosition(i, ropeAnchors[i].localPosition);
			}

			if(SingletonGameobject<BoardController>.instance.IsPlaying)
				if(!paused){
					pouchDelay -= Time.deltaTime;
					if(pouchDelay <= 0f){
						pouchDelay = pouchTick;
						OnTickTimer();
					}
				}

			if(Input.GetKeyDown(KeyCode.Backspace))
				ToggleDirection();
		}
		/*==================================================== public - function */
		public void SetPosition(int i){
			whaleIndex = i;
			// 0 selects RightToLeft and 2 selects LeftToRight; 1 keeps the current direction. If a
			// scroll is already running, the newly started one returns at once.
			if(i == 0)
				direction = ScrollDirection.RightToLeft;
			else if(i == 2)
				direction = ScrollDirection.LeftToRight;
			StartCoroutine(ScrollLine(direction));
		}
		public void Pause(bool p){ paused = p;}

		public float PouchTick{
			set{pouchTick = value;}
		}
		public void PreparePouch(){
		}
		public void MakePouchGlow(){
			foreach(ConworldPiratePouch p in pouches)
				if(p != null) p.MakePouchGlow();
		}
		public void MakePouchDouble(){
			foreach(ConworldPiratePouch p in pouches)
				if(p != null) p.MakePouchDouble();
		}
		public IEnumerator WaitForPouchArrive(){
			while(scrolling) yield return null;
		}
		private ConworldPiratePouch GetCenterPouch(){
			float minT = 0.1f;
			ConworldPiratePouch targetPouch = null;
			// current pivot position
			float curT = (Mathf.Clamp(whaleIndex,0,2)+1) * 0.25f;
			foreach(ConworldPiratePouch p in pouches){
				float e = Mathf.Abs(p.T - curT);
				if(minT > e){
					minT = e;
					targetPouch = p;
				}
			}
			return targetPouch;
		}
		public ConworldPiratePouch GetPouch(){
			ConworldPiratePouch p = GetCenterPouch();
			// The pouch leaves the list but is not destroyed; the caller owns it.
			if(p != null)
				pouches.Remove(p);
			StartCoroutine(ScrollLine(direction));

			return p;
		}

		public void ToggleDirection(){
			direction = (direction == ScrollDirection.LeftToRight)?ScrollDirection.RightToLeft : ScrollDirection.LeftToRight;
		}

		public void Initialize(GameObject pouchParent){
			this.pouchParent = pouchParent;
			pouchPrefab = SingletonGameobject<AssetBundleManager>.instance.LoadFrom<GameObject>(AssetBundleManager.ASSET_BUNDLES.INGAME_NORMAL, "ConworldPiratePocket");
			pouchDelay = pouchTick;
			waterbombCount = Random.Range(2,5);
			CreateInitialPouches();
		}

		/*==================================================== private - function */
		private void CreateInitialPouches(){
			if(pouches == null) pouches = new List<ConworldPiratePouch>();
			pouches.Clear();
			for(int i=0;i<initialPocketCount;++i){
				float pos = (i+1) * pouchGap;
				CreatePouch(pos);
			}
		}
		private ConworldPiratePouch CreatePouch(float t){
			// see if waterbomb has to be created
			PouchType type = Zenletia.Support.ZenleTiaUtils.GetProbability<PouchType>(prob);
			// Every pouch, the initial three included, counts down. At 0 a WaterBomb is forced and
			// the count resets to 2..4 (the integer Random.Range excludes its upper bound), so
			// every 2nd to 4th pouch is a bomb.
			waterbombCount --;
			if(waterbombCount <= 0){
				waterbombCount = Random.Range(2,5);
				type = PouchType.WaterBomb;
			}

			GameObject poucheObj = NGUITools.AddChild(pouchParent, pouchPrefab, LayerMask.NameToLayer("IngameLayer_F3"));
			ConworldPiratePouch cpouche = poucheObj.GetComponent<ConworldPiratePouch>();
			cpouche.Initialize(type, ropeRigidbody, t);
			pouches.Add(cpouche);
			return cpouche;
		}
		/*==================================================== event handler */
		private void OnTickTimer(){
			if(!paused)
				StartCoroutine(ScrollLine(direction));
		}

	}
}
