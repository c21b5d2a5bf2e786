/*
 * Schedules and cancels Android local notifications through a Java alarm receiver class and does
 * nothing on other platforms. UpdateLocalPush takes the pause state. On resume it cancels the
 * heart reminder. On pause it schedules one five hours ahead, moved into a 9:00 to 23:00 window,
 * at most twice per calendar day, with the count kept in PlayerPrefs. The heart reminder uses
 * alarm id 18, which ClearRegistedPush also cancels along with id 28.
 */
using Zentazo;
using I2.Loc;
using System;
using Zenletia.Support;
using ZenleTia.Support.Controller;
using UnityEngine;
using Logger = Zentazo.Logger;

namespace Zenletia.Support
{
    public class LocalPushManager
    {
        /// <summary>
        /// Holds a string of the form yyyy.MM.dd_count, so the count resets once the stored date
        /// differs from today.
        /// </summary>
        private const string TODAY_SENDED_PUSH_COUNT = "todaySendedPushCount";
        private const int PUSH_MAX_COUNT = 2;
        private const int NEXT_PUSH_HOUR = 5;

        public class LocalPushInfo
        {
            public string alert;
            public string title;
            public string body;
            public long sendAt;
        }

        private static void CancelHeartNotifications()
        {
            Logger.LogWarning("CancelHeartNotifications");

            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass l = new AndroidJavaClass("com.kakaogames.friendsScpuzzle.AlarmReceiver");

                if (l != null)
                {
                    l.CallStatic("CancelNotificationAlarm", 18);
                }
            }
        }

        public static void AddLocalNotification(int id, string title, string body, long sendAt)
        {
            DateTime date_result_time = ZenleTiaUtils.JavaTimeStampToDateTime(sendAt);

            Logger.LogWarning("AddLocalNotification");
            // Times that are not later than now are dropped without scheduling.
            if (date_result_time <= DateTime.Now) { return; }

            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass java_class_result = new AndroidJavaClass("com.kakaogames.friendsScpuzzle.AlarmReceiver");

                if (java_class_result != null)
                {
                    // Cancelling the same id first makes the new alarm replace any pending one
                    // with that id.
                    java_class_result.CallStatic("CancelNotificationAlarm", id);

                    java_class_result.CallStatic("SetNotificationAlarm", id, sendAt, body);
                    Logger.LogWarning("AddLocalNotification");
                }
            }
        }

        public static void UpdateLocalPush(bool bIsPause)
        {
            // On resume, only the pending heart reminder is cancelled.
            if (bIsPause == false)
            {
                CancelHeartNotifications();
                return;
            }

            if (LineGameManager.instance == null) { return; }
            if (LineGameManager.instance.GetUser() == null) { return; }

            if (SdkManager.instance.IsPushEnable(SdkManager.PushType.LOCAL) == false) { return; }

            // No reminder is scheduled when hearts are already at the cap: 7 with heartExtended,
            // otherwise 5.
            var maxHeart = LineGameManager.instance.GetUser().heartExtended == true ? 7 : 5;
            if (LineGameManager.instance.GetUser().totalHeart >= maxHeart) { return; }

            var todayStr = DateTime.Now.ToString("yyyy.MM.dd");
            var todaySendedInfoString = PlayerPrefs.GetString(TODAY_SENDED_PUSH_COUNT, todayStr + "_0");
            var todaySendedInfo = todaySendedInfoString.Split(new string[] { "_" }, System.StringSplitOptions.None);

            var todaySendedCount = System.Convert.ToInt32(todaySendedInfo[1]);

            // A stored value with today's date and count 2 stops here; a value from an earlier
            // date resets the count to 0 below.
            if (todaySendedInfo[0].Equals(todayStr) && todaySendedCount == PUSH_MAX_COUNT) { return; }

            if (!todaySendedInfo[0].Equals(todayStr)) { todaySendedCount = 0; }

            var nextPush = DateTime.Now.AddHours(NEXT_PUSH_HOUR);
            DateTime nextPushForSend;

            // Times outside 9:00 to 23:00 move to 9:00. From 10:00 the result is 15:00, unchanged.
            // From 18:30 it is 23:30, moved to 9:00 the next day. From 20:00 it is 1:00, already
            // the next day, so 9:00 that day.
            if (nextPush.Hour >= 23 || nextPush.Hour < 9)
            {
                if (nextPush.Hour >= 23)
                    nextPush = nextPush.AddDays(1);

                nextPushForSend = new DateTime(nextPush.Year, nextPush.Month, nextPush.Day, 9, 0, 0);
            }
            else
            {
                nextPushForSend = nextPush;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass l = new AndroidJavaClass("com.kakaogames.friendsScpuzzle.AlarmReceiver");

                if (l != null)
                {
                    Logger.LogWarning("SetNotificationAlarm - Heart");
                    l.CallStatic("SetNotificationAlarm", 18, ZenleTiaUtils.DateTimeToJavaTimestamp(nextPushForSend), ScriptLocalization.Get("Text.LocalPushMessage"));
                }
            }

            // The count is increased and saved on every platform, even where no alarm was set.
            todaySendedCount++;
            PlayerPrefs.SetString(TODAY_SENDED_PUSH_COUNT, todayStr + "_" + todaySendedCount);
        }

        public static void ClearRegistedPush()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass l = new AndroidJavaClass("com.kakaogames.friendsScpuzzle.AlarmReceiver");

                if (l != null)
                {
                    l.CallStatic("CancelNotificationAlarm", 18);
                    l.CallStatic("CancelNotificationAlarm", 28);
                }
            }
        }

        public static void ClearReceivedPush()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass l = new AndroidJavaClass("com.kakaogames.friendsScpuzzle.AlarmReceiver");

                if (l != null)
                {
                    l.CallStatic("ClearReceivedNotification");
                }
            }
        }
    }
}
