/*
 * Holds the anniversary event period in a lazily created plain singleton, cached in PlayerPrefs
 * under a fixed key so it survives restarts. active reads that cache on first use and is true only
 * while the local time lies strictly between the begin and end timestamps. SetEventData replaces
 * the period, writes or deletes the cache, asks SoundManager to unload audio clips, and raises
 * firstUpdatedEventInfo, which other objects poll before they read active.
 */
using System;
using Zenletia.Support;
using UnityEngine;

public class AnniversaryAssetEvent
{
    private Zenletia.Model.Event eventInfo;
    private bool cachedDataLoaded = false;
    /// <summary>
    /// Stays false until the first SetEventData call in this run, even when cached data exists.
    /// </summary>
    private bool _firstUpdatedEventInfo = false;

    public bool firstUpdatedEventInfo
    {
        get { return _firstUpdatedEventInfo; }
    }

    private readonly string cachedEventDataKey = "AnniversaryAssetEvent";
    
    //====================================================================================================
    #region ##### Singleton ######
    //====================================================================================================
    
    private static AnniversaryAssetEvent _instance = null;
    public static AnniversaryAssetEvent instance
    {
        get
        {
            if (_instance == null) _instance = new AnniversaryAssetEvent();
            return _instance;
        }
    }
    
    public AnniversaryAssetEvent()
    {
    }
    
    //====================================================================================================
    #endregion ##### Singleton ######
    //====================================================================================================

    public bool active
    {
        get
        {
            LoadCachedEventData();
            if (eventInfo != null) {
                // begin and end are Java-style timestamps; both bounds are exclusive, so the exact
                // begin or end moment counts as inactive.
                DateTime beginDateTime = ZenleTiaUtils.JavaTimeStampToDateTime(eventInfo.begin);
                DateTime endDateTime   = ZenleTiaUtils.JavaTimeStampToDateTime(eventInfo.end);

                // 시작 기간 ~ 종료 기간 사이에만 활성화
				if (beginDateTime < DateTime.Now && DateTime.Now < endDateTime)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private void LoadCachedEventData()
    {
        if (!cachedDataLoaded)
        {
            eventInfo = PrefsUtils.GetObject<Zenletia.Model.Event>(cachedEventDataKey, null);
            cachedDataLoaded = true;
        }
    }
    
    public void SetEventData(Zenletia.Model.Event e)
    {
        eventInfo = e;
        // A null event deletes the key, so the next launch also starts with no event.
        if (e != null)
        {
            PrefsUtils.SetObject(cachedEventDataKey, e);
        }
        else
        {
            PlayerPrefs.DeleteKey(cachedEventDataKey);
        }

        AlwaysOnMonoBehaviour<SoundManager>.instance.UnloadAudioClip();
        
        _firstUpdatedEventInfo = true;
    }
}
