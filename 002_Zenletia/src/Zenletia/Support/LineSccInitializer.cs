using UnityEngine;
using Zenletia.Support;
using Zenletia.Model;
using ZenleTia.Support.Controller;

namespace Zenletia.Support
{
    /// <summary>
    /// Start is empty, so adding this component has no runtime effect.
    /// </summary>
    public class LineSccInitializer : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
