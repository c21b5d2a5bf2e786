/*
 * Gives the UiRootCreator base no UI root prefab; it returns null.
 */
using UnityEngine;

namespace Zenletia.Tutorial
{
    public class TutorialUiRootCreator : Zenletia.Support.UiRootCreator
    {
        protected override GameObject GetUIRootPrefab()
        {
            return null;
        }
    }
}
