/*
 * Each time the effect is enabled, it shows only the flag number child matching the current phase
 * and hides the other.
 */
using UnityEngine;

using Zenletia.Support;

public class IngameNextPhaseEffect : MonoBehaviour {
    private GameObject[] phaseNumberObject;

    void Awake() {
        phaseNumberObject = new GameObject[2] {
            transform.FindChild("effect_next_flag/2").gameObject,
            transform.FindChild("effect_next_flag/3").gameObject
        };
    }

    void OnEnable() {
        // CurrentPhase 1 gives index 0 (object "2"); CurrentPhase 0 gives -1, which hides both.
        int phase = MapData.instance.CurrentPhase - 1;
        for(int i = 0, count = phaseNumberObject.Length; i < count; i++) {
            phaseNumberObject[i].SetActive(i == phase);
        }
    }
}
