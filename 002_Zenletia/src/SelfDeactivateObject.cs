/*
 * Turns its GameObject off defaultDelay seconds after each enable, so a reused object re-arms on
 * activation; ResetTimer replaces the pending call.
 */
using UnityEngine;

public class SelfDeactivateObject : MonoBehaviour
{
    public float defaultDelay = 1f;

    void OnEnable()
    {
        // The call is scheduled by method name, so renaming DestroyObject silently stops it.
        Invoke("DestroyObject", defaultDelay);
    }

    void DestroyObject()
    {
        gameObject.SetActive(false);
    }

    public void ResetTimer(float delay)
    {
        CancelInvoke("DestroyObject");
        Invoke("DestroyObject", delay);
    }
}
