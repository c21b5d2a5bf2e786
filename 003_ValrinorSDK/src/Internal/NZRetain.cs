using UnityEngine;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// Keeps the SDK object (and the main-thread queue running on it) alive across scene loads.
    /// </summary>
    [DisallowMultipleComponent]
    internal sealed class NZRetain : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
