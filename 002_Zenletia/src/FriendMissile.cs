/*
 * Flies a missile from one block to another and then plays a replacement effect on the target.
 * Fire reads the new and old blocks from a BlockCombi, raises the old block's depth, picks a
 * random curve midpoint and starts Fly. Fly moves the object along the curve by the normalised
 * time T, then chains into ShowCreateAnimation, which destroys the old block's object and the
 * missile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class FriendMissile : MonoBehaviour
{
    private float duration = 1f;

    private Vector3 start, end, waypoint;

    private Vector3 initialTargetBlockPosition;
    private float startTime;
    private bool isShot;

    private IBlock from;
    private IBlock to;
    private IBlock oldTo; 

    /// <summary>
    /// Puts the trail on the same "Selected" layer and order 10 that ShowCreateAnimation later
    /// gives the emit mesh.
    /// </summary>
    void Start()
    {
        var trail = GetComponentInChildren<TrailRenderer>();
        if (trail)
        {
            trail.sortingLayerName = "Selected";
            trail.sortingOrder = 10;
        }
    }

    public void Fire(IBlock from, BlockCombi to)
    {
        this.from = from;
        this.to = to.newBlock;
        this.oldTo = to.oldBlock;

        // If any block is missing, the missile is destroyed at once and Fly never starts.
        if (from == null || this.to == null || oldTo == null)
        {
            Destroy(gameObject);
            return;
        }

        this.oldTo.Depth += 5;

        initialTargetBlockPosition = this.to.Position;

        // These are converted into the missile's local space because Fly writes localPosition.
        start = transform.InverseTransformPoint(from.Position);
        end = transform.InverseTransformPoint(this.to.Position);

        waypoint = RandomWaypoint(start, end);

        gameObject.transform.localPosition = start;
        gameObject.SetActive(true);

        this.duration = 1f;
        this.startTime = Time.time;

        gameObject.SetActive(true);
        StartCoroutine(Fly());
    }
    
    IEnumerator Fly()
    {
        var t = T;

        while (t < 0.99)
        {
            var pos1 = Vector3.Lerp(start, waypoint, t);
            var pos2 = Vector3.Lerp(waypoint, end, t);
            transform.localPosition = Vector3.Slerp(pos1, pos2, t);
            
            // Shrinking duration by a third of each frame's time makes T rise faster than real
            // time: after 0.3 s, duration is about 0.9 and T is about 0.33. The loop stops at T ≥
            // 0.99 after roughly 0.74 s.
            duration -= Time.deltaTime / 3f;
            
            t = T;

            yield return null;
        }

        StartCoroutine(ShowCreateAnimation());
    }

    private float T
    {
        get { return Mathf.Clamp01((Time.time - startTime) / duration); }
    }
    
    /// <summary>
    /// Returns the midpoint plus a random offset of up to 0.75 of the full distance, with z forced
    /// to 1. For example, start (0,0) and end (4,0) give midpoint (2,0) and offset radius 3.
    /// </summary>
    private Vector3 RandomWaypoint(Vector3 start, Vector3 end)
    {
        var distance = Vector3.Distance(start, end) / 2;

        var offset = Random.insideUnitSphere * distance * 1.5f;

        return new Vector3(offset.x + start.x + (end.x-start.x)/2, offset.y + start.y + (end.y-start.y)/2, 1f);
    }

    /// <summary>
    /// When the target is already gone, the effects and the wait are skipped, but the old block and
    /// the missile are still destroyed.
    /// </summary>
    IEnumerator ShowCreateAnimation()
    {
        if (to != null && to.GameObject)
        {
            this.transform.position = to.Position;

            this.transform.FindChild("particle").gameObject.SetActive(true);

            var mask = this.transform.FindChild("mask").GetComponent<SpriteMask>();
            mask.gameObject.SetActive(true);
            mask.maskedObjects.Add(oldTo.GameObject.transform);
            mask.updateMaskingComponents();

            var panner = this.transform.FindChild("block_panner");
            var r = panner.FindChild("emit_mesh").GetComponent<Renderer>();
            r.sortingLayerName = "Selected";
            r.sortingOrder = 10;
            panner.gameObject.SetActive(true);

            if (mask)
            {
                var tp = mask.gameObject.GetComponent<TweenPosition>();
                if (tp)
                    tp.Play(true);
            }

            yield return new WaitForSeconds(1.1f);
        }

        oldTo.DestroyGameobject();
        Destroy(gameObject);
    }

    private void GetObjectReference()
    {
        
    }
}
