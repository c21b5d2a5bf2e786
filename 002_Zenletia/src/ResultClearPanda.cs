using UnityEngine;
using ZenleTia.Extensions;

/// <summary>
/// Frame animation for the clear character. The sprite names run from cl_pan_ani_01 to
/// cl_pan_ani_04.
/// </summary>
public class ResultClearPanda : MonoBehaviour
{
	public UISprite body;
	public GameObject particle;
	public GameObject[] tweeners;

	float deltaTime = 0;
	private const int spriteLenth = 4;
	bool isPlaying = false;
	float fps = 25f;
	int index = 1;
	bool playDirection = true;

	void OnEnable ()
	{
		PlayAnimation(true);   
	}

	/// <summary>
	/// 애니메이션 플레이 (forward: true = forward, false = reverse)
	/// </summary>
	/// <param name="forward">Forward.</param>
	private void PlayAnimation(bool forward)
	{
		playDirection = forward;
		if(forward)
		{
			index = 2;    //목업의 마지막 버전은 reverse로 재생하므로, loop가 시작되는 1번 프레임은 넘어간다
			body.spriteName = "cl_pan_ani_01";
		}
		else
		{
			index = 3;
			body.spriteName = "cl_pan_ani_04";
		}

		deltaTime = 0;
		isPlaying = true;
	}
	
	/// <summary>
	/// 스프라이트 애니메이션
	/// </summary>
	void Update ()
	{
		if (isPlaying)
		{
			deltaTime += Time.deltaTime;
			
			// At 25 fps one frame lasts 0.04 s. Subtracting that amount instead of resetting to
			// zero keeps the leftover time, so the frame rate holds steady when frames are uneven.
			float targetDeltaTime = 1.0f / fps;
			if (deltaTime > targetDeltaTime)   //n fps
			{
				deltaTime -= targetDeltaTime;
				
				body.spriteName = string.Format("cl_pan_ani_{0:D2}", index);

				if(playDirection == true)	//forward
				{
					// Forward play shows frames 01 to 04. The run stops once index passes 4, which
					// starts the tweeners and then the particle after 0.1 s.
					if(++index > spriteLenth)
					{
						isPlaying = false;

						//트위너 플레이
	                    foreach (var item in tweeners)
	                        item.ResetPlayTweeners(true);

						Invoke("SpreadParticle", 0.1f);
					}
				}
				else
				{
					// Reverse play shows frames 03 down to 01. It then switches to forward
					// starting at index 2, so frame 01 is not shown twice.
					if(--index < 1)
					{
						//목업상 마지막에서 재생할 때 0에서 멈추는 것으로 보이지만, 실제로는 1이 아니라 2로 루프해서 돌아오는 것으로 보인다
						index = 2;
						playDirection = true;
					}
				}
			}           
		}
	}
	
	void SpreadParticle()
	{
	}

	/// <summary>
	/// 목업의 reverse loop 마지막 애니메이션이 스프라이트 재생이 끝난 후 조금 걸리므로 override
	/// </summary>
	public void OnCompleteAnimation()
	{
		// The particle is hidden before the reverse pass. The tweeners are reset again when the
		// forward run ends.
		particle.SetActive(false);
		
		PlayAnimation(false);
	}
}
