/// <summary>
/// Frames of a block's flip (Block_Base.PerformFlip plays 1..5 to turn it face down and 5..9 to
/// turn it face up): the face at the start of hiding, the back, and the face again.
/// </summary>
public enum AnimationOfflineSprite
{
	HideFront = 1,
	HideBack = 5,
	ShowFront = 9
}
