/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace Zenletia.Notice
{
    public class EventNoticeFullSizeItem : MonoBehaviour
    {
    }
}
