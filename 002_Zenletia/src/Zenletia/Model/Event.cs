/*
 * Event record whose remainSeconds setter also stamps the local time, so IsOK can tell whether the
 * countdown is still running.
 */
using System;
using UnityEngine;

namespace Zenletia.Model
{
    public class Event
    {
        private int _remainSeconds;
        /// <summary>
        /// Until remainSeconds is assigned this holds default(DateTime), but IsOK returns false
        /// first because _remainSeconds is still 0.
        /// </summary>
        private DateTime _remainSecondsSettingTime;

        public EventType eventType { get; set; }

        public long begin { get; set; }

        public long end { get; set; }

        public GoodsType goodsType { get; set; }

        public int amount { get; set; }

        public bool active { get; set; }

        public string targetUrl;

        public int remainSeconds
        {
            get
            {
                return _remainSeconds;
            }
            set
            {
                _remainSeconds = value;
                _remainSecondsSettingTime = System.DateTime.Now;
            }
        }

        /// <summary>
        /// Returns false for a zero or negative count. Otherwise it returns false once the whole
        /// seconds elapsed since the last set exceed the count. Set to 60, it stays true through
        /// 60.9 seconds and turns false at 61.
        /// </summary>
        public bool IsOK
        {
            get
            {
                if (_remainSeconds <= 0)
                {
                    return false;
                }

                TimeSpan diff = System.DateTime.Now - _remainSecondsSettingTime;
                if ((int)diff.TotalSeconds > _remainSeconds)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
