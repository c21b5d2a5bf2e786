/*
 * Connects the game to the Android activity. On Android, Awake caches the current activity;
 * Purchase and the sound-volume methods then call named Java methods on it. Purchase stores the
 * success and fail callbacks in fields. Later, the GOOGLE_ handlers parse the result string and
 * invoke one of those callbacks, so only the callbacks from the most recent Purchase call are
 * reached.
 */
using UnityEngine;
using System;
using Zenletia.Model;

public class PluginMessageReceiver : AlwaysOnMonoBehaviour<PluginMessageReceiver> {

	/// <summary>
	/// Stays null on other platforms, and every forwarding method checks it before calling into
	/// Java.
	/// </summary>
	private AndroidJavaObject activity;
	private bool isPushRegistered;
	private static string pushRegistrationId;

    public delegate void onPurchaseSuccessDelegate(string purchaseData, string dataSignature, string price, string currency);
    public delegate void onPurchaseFailDelegate();

    /// <summary>
    /// These are overwritten by each Purchase call, so a second purchase started before the first
    /// result arrives replaces the first caller's callbacks.
    /// </summary>
    private onPurchaseSuccessDelegate onPurchaseSuccess;
    private onPurchaseFailDelegate onPurchaseFail;

    void Awake ()
	{
		if(Application.platform == RuntimePlatform.Android) 
		{		
			AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = jclass.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}

    public void Purchase(string pid, string extraData, onPurchaseSuccessDelegate onSuccess, onPurchaseFailDelegate onFail)
    {
        onPurchaseSuccess = onSuccess;
        onPurchaseFail = onFail;

        if (activity != null && Application.platform == RuntimePlatform.Android)
        {
            Zentazo.Logger.LogWarning("Activity => PurchaceItem Call");
            activity.Call("PurchaseItem", pid, extraData);
        }
    }

	/// <summary>
	/// Nothing in this class calls the GOOGLE_ handlers; they receive the purchase outcome as a
	/// single string.
	/// </summary>
	private void GOOGLE_OnComplete(string arg)
    {
        // Fields are separated by "|||" and empty fields are dropped. Success needs exactly five
        // fields, and field 0 is ignored. For example, "a|||b|||c|||d|||e" yields b, c, d, e as
        // data, signature, price and currency. "a||||||c|||d|||e" leaves four fields and counts as
        // a failure.
        string[] result = arg.Split(new string [] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

        Zentazo.Logger.LogError("GOOGLE_OnComplete  @@@@@@@  " + result.Length);

        if (result.Length != 5)
        {
            if (onPurchaseFail != null)
                onPurchaseFail.Invoke();
        }
        else
        {
            if (onPurchaseSuccess != null)
                onPurchaseSuccess.Invoke(result[1], result[2], result[3], result[4]);
        }
    }

    private void GOOGLE_OnError(string arg)
    {
        Zentazo.Logger.LogError("GOOGLE_OnError " + arg);

        if (onPurchaseFail != null)
            onPurchaseFail.Invoke();
    }

    private void GOOGLE_OnProcess(string arg)
    {
    }

    public void SaveNativeSoundVolumn()
    {
        if (activity != null && Application.platform == RuntimePlatform.Android)
        {
            // Mute is true when either background music or sound effects is disabled. Both prefs
            // hold "True"/"False" text, default to "True", and bool.Parse throws on any other
            // text.
            bool mute = !bool.Parse(PlayerPrefs.GetString("bgmEnable", "True")) || !bool.Parse(PlayerPrefs.GetString("soundEffectEnable", "True"));
            activity.Call("SaveSoundVolumn", mute);
        }
    }

    public void ResetNativeSoundVolumn()
    {
        if (activity != null && Application.platform == RuntimePlatform.Android)
        {
            activity.Call("ResetSoundVolumn");
        }
    }
}
