/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

namespace Zenletia.World
{
    public class DontDestoryGameObj : MonoBehaviour
    {
        // Use this for initialization
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
