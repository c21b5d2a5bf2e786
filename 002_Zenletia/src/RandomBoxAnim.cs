using UnityEngine;
using System;

/// <summary>
/// Relays an animation event to onRandomBoxAnim so sound can be played from a separate hook.
/// </summary>
public class RandomBoxAnim : MonoBehaviour 
{	
	public Action onRandomBoxAnim;

	//어떤 이유인지 모르겠지만, Spine과 EventListener는 같은 Sound Event를 사용할 수 없기에,
	//다르게 만들어서 소리를 출력하게 조절해준다.
	public void OnRandomBoxAnim()
	{
		if (onRandomBoxAnim != null)
		{
			onRandomBoxAnim();
		}
	}
}
