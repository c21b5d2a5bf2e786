/*
 * Destroys its GameObject defaultDelay seconds after enable; ResetTimer cancels that pending call
 * and schedules one with a new delay.
 */
using UnityEngine;

public class SelfDestroyObject : MonoBehaviour
{
    public float defaultDelay = 1f;

    void OnEnable()
    {
        Invoke("DestroyObject", defaultDelay);
    }

    void DestroyObject()
    {
        Destroy(gameObject);
    }

    public void ResetTimer(float delay)
    {
        CancelInvoke("DestroyObject");
        Invoke("DestroyObject", delay);
    }
}
