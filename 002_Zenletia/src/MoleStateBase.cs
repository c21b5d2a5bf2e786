/*
 * Base for the per-hole mole states: it holds the owning MoleHole, a timer reset on Enter and
 * advanced by Update, and helpers that place the mole sprite along an animation curve.
 */
using UnityEngine;
using Zenletia.Support;

public abstract class MoleStateBase {
	// state의 주인
	protected MoleHole stateOwner;

	// 상태 타이머
	protected float stateTime;

	protected float minSpritePosY = -70;
	protected float maxSpritePosY = 25;
	protected float minSpriteFillAmount = 0.2f;

	protected readonly float maxPopTime = 0.2f;
	readonly protected float maxHideTime = 0.2f;

	/// <summary>
	/// Derived constructors must call this, because every helper dereferences stateOwner.
	/// </summary>
	protected void SetOwner(MoleHole moleHole) {
		stateOwner = moleHole;
	}
	public virtual void Enter() {
		// state 진입시 초기화
		stateTime = 0;
	}

	public virtual void Exit() {
	}

	// DeltaTime에 따라 TimeValue를 누적시킴
	public virtual void Update(float deltaTime) {
		stateTime += deltaTime;
	}

	/// <summary>
	/// Maps the curve value v to fill 0.2 + 0.8v and y -70 + 95v. Example: v = 0.5 gives fill 0.6
	/// and y -22.5.
	/// </summary>
	protected void UpdateSprite(AnimationCurve curve, float timeRate) {

		// 애니메이션 커브 공식을 사용하여 표ㅕㄴ 구현
		float value = curve.Evaluate(timeRate);
		stateOwner.moleSprite.fillAmount = minSpriteFillAmount + (1f-minSpriteFillAmount) * value;
		Vector3 modifiedPosition = stateOwner.moleSprite.transform.localPosition;
		modifiedPosition.y = minSpritePosY + (maxSpritePosY - minSpritePosY) * value;
		stateOwner.moleSprite.transform.localPosition = modifiedPosition;
	}

	// 사각형 두더지가 정상적으로 etup 되는지보장하기 위해 사용
	protected void SetUpPosition() {
		stateOwner.moleSprite.fillAmount = 1f;
		Vector3 modifiedPosition = stateOwner.moleSprite.transform.localPosition;
		modifiedPosition.y = maxSpritePosY;
		stateOwner.moleSprite.transform.localPosition = modifiedPosition;
	}
}
