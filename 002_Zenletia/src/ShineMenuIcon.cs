/*
 * Plays a periodic shine on a menu icon. InvokeRepeating calls Play every few seconds, and Play
 * shows frame 06. Update then steps frames 05 down to 00 at 25 frames per second. After the last
 * frame the shine hides and the twinkle object replays its tweeners, and OnCompleteTween hides it
 * again.
 */
using UnityEngine;
using ZenleTia.Extensions;

public class ShineMenuIcon : MonoBehaviour 
{
	private float deltaTime = 0.0f;
	private bool isPlaying = false;
	private float fps = 25f;

	private float delay = 4f;
	public bool randomDelay = true;

	public UISprite shine;
	public GameObject twinkle;
	
	private int index = 6;
	
	void Awake()
	{
		shine.gameObject.SetActive(false);
		twinkle.SetActive(false);
	}
	
	void OnEnable()
	{
		StartShining();
	}
	
	public void StartShining()
	{
		if (randomDelay)
		{
			// Random.Range with float arguments returns a value from 3 to 5 seconds, and that
			// value is used both as the first wait and as the repeat interval.
			delay = Random.Range(3f,5f);
		}
	
		InvokeRepeating("Play", delay, delay);
	}
	
	public void StopShining()
	{
		CancelInvoke("Play");
	}
	
	void Play()
	{
		deltaTime = 0;

		index = 6;
		twinkle.SetActive(false);
		shine.spriteName = string.Format("wm_ub_ef_{0:D2}", index--);
		
		shine.gameObject.SetActive(true);
		
		isPlaying = true;
	}
	
	void Update()
	{
		deltaTime += Time.deltaTime;

		if (isPlaying)
		{
			float time = 1.0f / fps;

			if (deltaTime > time)
			{
				deltaTime -= time;

				shine.spriteName = string.Format("wm_ub_ef_{0:D2}", index);
					
				// index runs 5, 4, …, 0 here; the decrement after frame 00 makes it -1, which ends
				// the animation.
				if (--index < 0)
				{
					isPlaying = false;
					shine.gameObject.SetActive(false);

					twinkle.SetActive(true);
					twinkle.ResetPlayTweeners(true);
				}
			}
		}
	}
	
	public void OnCompleteTween()
	{
		twinkle.SetActive(false);
	}
}
