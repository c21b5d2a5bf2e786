/*
 * Registers a UIWrapContent subclass with no members of its own in NGUI's component menu.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Wrap Content Extend")]
public class UIWrapContentExtend : UIWrapContent {
}
