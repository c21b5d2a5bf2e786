/*
 * Simulates the vine the boss hangs on: its child transforms are physics chain links, redrawn
 * every frame by a LineRenderer. Horizontally, MoveVine slides the whole vine to a block column
 * and freezes the links' vertical motion until it arrives. Vertically, SetTargetPosition sets a 0
 * to 1 goal, Update eases bossPosition toward it at speeds gated by the boss, and FixedUpdate
 * applies it through SetBossPosition, which picks the pair of links the boss collides with.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossVine : MonoBehaviour
{
	[Range(-1f, 1f)]
	public float bossTestPosition;

	private LineRenderer lineRenderer;
	private List<Transform> chains;

	private int chainIndex = -1;
	private float bossPosition, targetPosition;

	private Vector3 velocity;
	private Vector3 vineTargetPosition;
	private int vinePositionIndex = -1;
	private float[] vinePositions = new float[]{ -140f, 260f };

	private IngameBoss boss;
	private bool moving;

	void Start()
	{
		// Start and Initialize both fill chains from the children, whichever runs first.
		if(chains == null)
		{
			chains = new List<Transform>();
			foreach(Transform chain in transform)
				chains.Add(chain);
		}
	}

	public void Initialize(IngameBoss boss, int blockX)
	{
		if(chains == null)
		{
			chains = new List<Transform>();
			foreach(Transform chain in transform)
				chains.Add(chain);
		}

		lineRenderer = GetComponent<LineRenderer>();
		SetSortingLayer("Top", 500);

		this.boss = boss;
		SetBossPosition(0f);

		vinePositionIndex = blockX;
		transform.localPosition = vineTargetPosition = new Vector3(GetVinePosition(blockX), 0f, 1f);
	}

	private float GetVinePosition(int blockX)
	{
		// Maps column 1 to -140 and column 7 to 260 linearly, clamping outside. Example: column 4
		// gives -140 + 0.5 * 400 = 60.
		return vinePositions[0] + Mathf.Clamp01((blockX - 1f) / 6f) * Mathf.Abs(vinePositions[0] - vinePositions[1]);
	}

	public void SetSortingLayer(string layerName, int order)
	{
		if(lineRenderer){
			lineRenderer.sortingLayerName = layerName;
			lineRenderer.sortingOrder = order;
		}
	}

	public void MoveVine(int blockX)
	{
		// A move to the current column does nothing. Otherwise the boss gets a sideways impulse
		// toward the new side, and Update then slides the vine there through ShiftVine.
		if(vinePositionIndex != blockX){
			if(blockX < vinePositionIndex){
				boss.DoAction(IngameBoss.BossAction.MoveLeft, false);
				boss.AddForce(Vector2.left * 10f, ForceMode2D.Impulse);
			} else {
				boss.DoAction(IngameBoss.BossAction.MoveRight, false);
				boss.AddForce(Vector2.right * 10f, ForceMode2D.Impulse);
			}
			vinePositionIndex = blockX;
			vineTargetPosition = new Vector3(GetVinePosition(blockX), 0f, 1f);
			velocity = Vector3.zero;

			SetVineConstraints(true);
		}
	}

	private void SetVineConstraints(bool value)
	{
		RigidbodyConstraints2D c = (value) ? RigidbodyConstraints2D.FreezePositionY : RigidbodyConstraints2D.None;
		foreach(var t in chains){
			t.GetComponent<Rigidbody2D>().constraints = c;
		}
	}

	private void ShiftVine()
	{
		transform.localPosition = Vector3.SmoothDamp(transform.localPosition, vineTargetPosition, ref velocity, 0.09f);
		// Within one unit the vine snaps to the target and releases the links, which stops Update
		// from calling ShiftVine.
		if(Mathf.Abs(transform.localPosition.x - vineTargetPosition.x) <= 1f){
			transform.localPosition = vineTargetPosition;

			SetVineConstraints(false);
		}
	}

	// timeRatio(0.0 ~ 1.0)
	public void SetTargetPosition(float t)
	{
		// Changes of 0.01 or less are ignored.
		if(Mathf.Abs(targetPosition - t) > 0.01f) {
			targetPosition = t;
		}
	}

	public void SetBossPosition(float t)
	{
		// Splits t into ten 60-unit segments, with link indices counting down from 13 as t rises,
		// so at least 15 links are needed. Example: t 0.35 gives segment 3, y 30 and links 10 and
		// 11; t 1 gives segment 9, y 60 and links 4 and 5.
		float ba = Mathf.Clamp01(t) * 10f;
		int i = Mathf.Clamp(Mathf.FloorToInt(ba), 0, 9);
		float y = 60f * Mathf.Clamp01(ba - i);

		i = 13 - i;

		if(chainIndex != i){
			chainIndex = i;
			boss.SetCollidedChain(chains[chainIndex], chains[chainIndex + 1]);
		}

		boss.PositionOnVine = t;
		boss.SetSpinePositionY(y);
	}

	public Rigidbody2D GetVineTStar(float t, ref float y)
	{
		// Same segmenting, one link higher and with y offset by 30. Example: t 0.35 returns link
		// 9's body with y 60.
		float ba = Mathf.Clamp01(t) * 10f;
		int i = Mathf.Clamp(Mathf.FloorToInt(ba), 0, 9);
		float ya = 30f + (60f * Mathf.Clamp01(ba - i));

		i = 12 - i;

		y = ya; 
		return chains[i].GetComponent<Rigidbody2D>();
	}

	void FixedUpdate()
	{
		if(moving){
			// Within 0.002 the position snaps to the target and movement ends; while moving, the
			// position is applied on every physics step.
			if(Mathf.Abs(bossPosition - targetPosition) <= 0.002f){
				bossPosition = targetPosition;
				boss.Moving = false;
				moving = false;
			}

			SetBossPosition(bossPosition);	
		}
	}

	void Update()
	{
		if(chains != null)
		{
			// The LineRenderer needs at least as many positions as there are links.
			for(int i = 0; i < chains.Count; i++)
				lineRenderer.SetPosition(i, chains[i].localPosition);
		}

		if(transform.localPosition != vineTargetPosition){
			ShiftVine();
		}

		if(boss != null){
			// Falling runs at a fixed 0.6 per second. Rising runs at 0.833 times the remaining
			// distance per second, never below 0.02; for example, 0.5 away rises at about 0.42 per
			// second. Only rising sets boss.Moving.
			if((targetPosition > bossPosition && boss.CanMove) || (targetPosition < bossPosition && boss.CanDown)){
				moving = true;

				float amount = 0f;
				if(targetPosition < bossPosition){
					amount = Time.deltaTime * 0.6f;
				}else{
					amount = Mathf.Max(Time.deltaTime * Mathf.Abs(targetPosition - bossPosition) * 0.833f, Time.deltaTime * 0.02f);
					boss.Moving = true;
				}

				bossPosition = Mathf.MoveTowards(bossPosition, targetPosition, amount);
			} else {
				moving = false;
			}
		} else {
			moving = false;
		}
	}
}
