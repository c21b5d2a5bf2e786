/*
 * Flies an object along a curved path between two world points over a set duration, then calls a
 * completion callback. Fire picks a random waypoint near the midpoint and starts Fly, which each
 * frame blends two lerps through that waypoint. The progress T used for the blend comes from the
 * start time and the duration.
 */
using UnityEngine;
using System;
using System.Collections;

public class ObjectMissile : MonoBehaviour
{
    float duration = 0.7f;

    Vector3 start;
    Vector3 end;
    Vector3 waypoint;
    float startTime;
    bool isShot = false;
    Action onComplete;

    void Start()
    {
        var trail = GetComponentInChildren<TrailRenderer>();
        if (trail)
        {
            trail.sortingLayerName = "Loading";
            trail.sortingOrder = 10;
        }
    }

    public void Fire(Vector3 from, Vector3 to, float duration, Action complete, float delay = 0f, float width = 1.5f)
    {
        // Both endpoints are converted into the parent's space, so the path is driven
        // through localPosition.
        start = transform.parent ? transform.parent.InverseTransformPoint(from) : from;
        end = transform.parent ? transform.parent.InverseTransformPoint(to) : to;
        waypoint = RandomWaypoint(start, end, width);
        onComplete = complete;
        gameObject.transform.localPosition = start;
        gameObject.SetActive(true);

        this.duration = duration;
        // The delay is added here, so T stays clamped at 0 until the delay has passed.
        startTime = Time.time + delay;

        gameObject.SetActive(true);
        StartCoroutine(Fly(delay));
    }

    IEnumerator Fly(float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        var t = T;
        // The loop stops at 0.99, so the last position set is near end, not exactly on it.
        while (t < 0.99)
        {
            var pos1 = Vector3.Lerp(start, waypoint, t);
            var pos2 = Vector3.Lerp(waypoint, end, t);
            transform.localPosition = Vector3.Slerp(pos1, pos2, t);
            // Shrinking duration speeds the flight as it goes; at 60 fps it drops by about 0.0056
            // each frame.
            duration -= Time.deltaTime / 3f;
            t = T;
            yield return null;
        }
        if (onComplete != null) onComplete();
    }

    float T
    {
        get
        {
            return Mathf.Clamp01((Time.time - startTime) / duration);
        }
    }

    Vector3 RandomWaypoint(Vector3 start, Vector3 end, float width)
    {
        var gap = Vector3.Distance(start, end) / 2f;
        var offset = UnityEngine.Random.insideUnitSphere * gap * width;
        // The random offset lies within a sphere whose radius is half the distance times width;
        // only x and y use it, and z is fixed at 1.
        return new Vector3(offset.x + start.x + (end.x - start.x) / 2f, offset.y + start.y + (end.y - start.y) / 2f, 1f);
    }
}
