/*
 * Unity component whose constructor and Awake have empty bodies, so attaching it adds no behavior.
 */
using UnityEngine;

namespace Zenletia.Support
{
    public class LanguageSourceInitializer : MonoBehaviour
    {
        public LanguageSourceInitializer()
        {
        }
        private void Awake()
        {
        }
    }
}
