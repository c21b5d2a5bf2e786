/*
 * Flies one missile along a curved path from a start position to a target block, then explodes it
 * and removes the block. Fire and FireImmediately both go through FireMissile. FireMissile finds
 * the child objects, picks a random waypoint, works out the end point in the parent's local space
 * and attaches the target marker to the block. Update then moves and turns the missile each frame
 * until the curve is almost done, and then calls Bomb. Bomb removes the block, triggers its skills
 * and OnBomb, and destroys the object 1.3 seconds later.
 */
using UnityEngine;
using Vectrosity;
using Spine;
using Spine.Unity;

public class MagicMissile : MonoBehaviour {
	public delegate void OnBombDelegate(MagicMissile missle, IBlock targetBlock);
    private float duration = 1.0f;
    private GameObject missileObject;
    private GameObject effectObject;
    private GameObject targetSprite;
    private Vector3 start;
    private Vector3 end;
    private Vector3 waypoint;
    private float startTime;
    private bool isShot = false;
    private float targetBlinkTime;
    private float targetBlinkDelay = 0.05f;
    private bool targetBlinkToggle = true;
    private IBlock block;
    private bool lastMissileInGroup = false;
    private bool moveWhilePlaying = true;

    public OnBombDelegate OnBomb;

    /// <summary>
    /// Starts from the fixed local point (-50, 40, 0) and leaves moveWhilePlaying true, so this
    /// flight pauses while the board is paused.
    /// </summary>
    public void Fire(IBlock target, bool lastMissile) {
        FireMissile(new Vector3(-50, 40, 0), target, lastMissile);
    }

    public void FireImmediately(Vector3 localPosition, IBlock target, bool lastMissile) {
        moveWhilePlaying = false;
        FireMissile(localPosition, target, lastMissile); 
    }

    private void FireMissile(Vector3 localPosition, IBlock target, bool lastMissile) {
        // When the target is already gone, the whole missile object is destroyed and nothing
        // fires.
        if (target == null || target.GameObject == null) { // if target is dead already.
            Dispose();
            return;
        }

        this.block = target;
        lastMissileInGroup = lastMissile;

        GetObjectReference();
        this.start = localPosition;
        this.waypoint = RandomWaypoint(start, end);
        this.end = (this.transform.parent.InverseTransformPoint(target.Position) + new Vector3(-5,0,0));
     


		targetSprite.transform.parent = block.GameObject.transform;
		targetSprite.transform.localPosition = new Vector3(-7, 4, 0) ;
		targetSprite.SetActive(true);
		
       

        duration = 1.3f;
        this.startTime = Time.time;
        this.gameObject.SetActive(true);
        isShot = true;
        transform.localPosition = start;

        SoundManager.instance.PlaySound("se_1missile_item");
    }

    void GetObjectReference()
    {
        missileObject = transform.FindChild("missile").gameObject;
        effectObject = transform.FindChild("effect").gameObject;
        targetSprite = transform.FindChild("target").gameObject;
        effectObject.SetActive(false);
    }

    /// <summary>
    /// Fraction of the flight elapsed, clamped to 0..1; 0.65 seconds into a 1.3-second duration
    /// gives 0.5. Update shrinks duration, so this value speeds up over time.
    /// </summary>
    private float T {
        get {
            return Mathf.Clamp01((Time.time - startTime) / duration); 
        }
    }

    /// <summary>
    /// Midpoint of start and end in x and y, plus a random offset inside a sphere of radius 0.75
    /// times the distance, with z forced to 1. For start (0,0) and end (100,0), the offset radius
    /// is 75 around (50,0).
    /// </summary>
    private Vector3 RandomWaypoint(Vector3 start, Vector3 end) {
        float distance = Vector3.Distance(start, end)/2f;
        Vector3 pos = UnityEngine.Random.insideUnitSphere * distance * 1.5f;
        pos = new Vector3(pos.x+start.x + ((end.x - start.x)/2f), pos.y+start.y + ((end.y - start.y)/2f), 1);
        return pos;
    }
    
    void Bomb() {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        missileObject.SetActive(false);
        effectObject.SetActive(true);
        Destroy(targetSprite);

        SoundManager.instance.PlaySound("se_2missile_item");

        // The last argument is true only for the final missile of a group once the controller's
        // target queue is empty.
        BlockManager.instance.RemoveBlocks(false, lastMissileInGroup && MagicMissileController.instance.NoRemainMissile, block); // 미사일로 터트려진 블럭의 보석 표시 ver 1.8.5

        // Boss damage and block skills run only when the block has a KilledWith value.
        if (block.KilledWith != null)
        {
            if (BoardController.instance.StageDetailType == Zenletia.Model.StageDetailType.BOSS)
            {
                BossController.instance.PlayerAttackBoss(block);
            }

            BlockManager.instance.TriggerBlockSkills(block.Skill, block.SkillValue, block, block.KilledWith);
        }
        if (OnBomb != null)
            OnBomb(this, block);
        // The delay leaves time for the explosion effect before the object is destroyed.
        Invoke("Dispose", 1.3f);
    }

    void Dispose() {
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isShot)
            return;


        // While the board is paused but not cleared or over, moving startTime forward freezes T,
        // so the missile holds its place. Missiles started by FireImmediately skip this and keep
        // flying.
        if(BoardController.instance.IsPlaying == false
           && BoardController.instance.CurrentBoardStatus != BoardController.BoardStatus.ClearAll
           && BoardController.instance.CurrentBoardStatus != BoardController.BoardStatus.GameOver
           && moveWhilePlaying)
        {
            startTime += Time.deltaTime;
            return;
        }


        float time = T;
        // Two lerps toward and away from the waypoint are blended again by the same time, which
        // gives a curve through the waypoint's pull.
        Vector3 a = Vector3.Lerp(start, waypoint, time);
        Vector3 b = Vector3.Lerp(waypoint, end, time);
        transform.localPosition = Vector3.Slerp(a, b, time);

        // Duration shrinks by a third of each frame's time, so the flight speeds up toward the
        // end.
        duration -= Time.deltaTime / 3;


		Vector3 delta = b - a;
		// Rotates the missile to face the curve's tangent. The angle from up is signed by which
		// quadrant the direction points into.
		transform.localRotation =  Quaternion.Euler(new Vector3(0, 0, Vector3.Angle(Vector3.up, delta.normalized) * (delta.x <= 0 ? 1 : -1) * (delta.y <= 0 ? -1 : 1)));

        // Clearing isShot before Bomb makes the explosion happen once; a threshold of 0.98 avoids
        // waiting for T to reach exactly 1.
        if (time >= 0.98) {
            isShot = false;
            Bomb();
        }
    }
}
