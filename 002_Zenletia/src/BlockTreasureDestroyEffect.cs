/*
 * Plays a treasure box's destroy effect. ShowAnimation picks the face sprite by box type and shows
 * either the sparkle effect or the face's own effect. It then destroys the object one second after
 * the first TweenAlpha finishes, or one second after the call when there is no TweenAlpha.
 */
using UnityEngine;

public class BlockTreasureDestroyEffect : MonoBehaviour {
    public void ShowAnimation (TreasureBoxType boxType, bool showEffect = true)
	{
        // Effect01
        GameObject effect1 = transform.Find("_effect").gameObject;
        GameObject effect2 = transform.Find("Face/effect1").gameObject;
        UISprite sprite = transform.Find("Face").GetComponent<UISprite>();
        string spriteName = null;
        // Box types other than these three leave the prefab's sprite as it is.
        switch(boxType)
        {
            case TreasureBoxType.BRONZE: spriteName = "treasure_ingame_bronzebox_m"; break;
            case TreasureBoxType.GOLD: spriteName = "treasure_ingame_goldbox_m"; break;
            case TreasureBoxType.SILVER: spriteName = "treasure_ingame_silverbox_m"; break;
        }
        if (!string.IsNullOrEmpty(spriteName))
        {
            sprite.spriteName = spriteName;
            sprite.MakePixelPerfect();
        }
        this.gameObject.SetActive(true);
        effect1.SetActive(showEffect);
        effect2.SetActive(!showEffect);

        TweenAlpha[] tweens = this.gameObject.GetComponentsInChildren<TweenAlpha>(true);
        if (0 < tweens.Length)
        {
            // 보상없는 타임아웃으로 작은 별 구슬 생기게 함
            if (showEffect == false)
            {
                // A bottom pivot plus a scale target of 2 makes the first tweened widget grow
                // upward from its base.
                UISprite bgSprite = tweens[0].GetComponent<UISprite>();
                bgSprite.pivot = UIWidget.Pivot.Bottom;

                TweenScale tweenScale = tweens[0].GetComponent<TweenScale>();
                tweenScale.to = new Vector3(2f, 2f, 1);
            }
            
            // The true flag registers the callback to run once only.
            EventDelegate.Add (tweens [0].onFinished, OnFinishTweenAlpha, true);
        } else
        {
            OnFinishTweenAlpha();
        }
	}


	void OnFinishTweenAlpha ()
	{
		Invoke ("DestroyGameobject", 1.0f);
	}


	void DestroyGameobject ()
	{
		Destroy(this.gameObject);
	}
}
