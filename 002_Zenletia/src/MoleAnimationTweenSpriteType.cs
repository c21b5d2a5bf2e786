/// <summary>
/// tweenGroup numbers of the mole sprite's TweenScale components.
/// </summary>
public enum MoleAnimationTweenSpriteType
{
	POP,
	HELMET_HIT,
	FAKE
}
