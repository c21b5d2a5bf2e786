/*
 * Hides the parent layer's buttons on Start and advances one page four seconds later through
 * OnTouch, called by name.
 */
using UnityEngine;

/// <summary>
/// 간단 튜토리얼 레이어 스크립트
/// </summary>
public class SimpleTutorial_Script : MonoBehaviour
{
    private SimpleTutorialLayer layer;

    void Start()
    {
        layer = gameObject.GetComponentInParent<SimpleTutorialLayer>();
        if (!layer)
        {
            return;
        }

        layer.HideButtons();
        Invoke("OnTouch", 4f);
    }

    private void OnTouch()
    {
        if (layer)
        {
            layer.ShowNextPage();
        }
    }
}
