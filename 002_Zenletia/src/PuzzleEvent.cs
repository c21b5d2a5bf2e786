/*
 * Holds a puzzle event's state for other code: social power timers, reward counts, collected
 * pieces, the puzzle type and, for alphabet puzzles, the event word. Setting displayWords also
 * derives words, frameOffset is computed from begin the first time it is read, and
 * IsShowingSocialPower measures time from the moment socialPowerRemainSeconds was set.
 * PuzzleReward and PuzzleEventResult are plain data holders.
 */
using System;
using System.Collections.Generic;
using Zenletia.Model;
using Zenletia.Support;

public class PuzzleEvent : Event
{
    public long socialPowerEnd;
    public long displaySocialPowerEnd;

    private long _socialPowerRemainSeconds;
    private DateTime _socialPowerRemainSecondsSettingTime;
    public long displaySocialPowerRemainSeconds;
    public long socialPowerRemainSeconds
    {
        get { return _socialPowerRemainSeconds; }
        set
        {
            _socialPowerRemainSeconds = value;
            // Records the local time of each assignment so IsShowingSocialPower can count from it.
            _socialPowerRemainSecondsSettingTime = DateTime.Now;
        }
    }
    public int rewardCount;
    public int puzzleEventProgress;
    public PuzzleType puzzleType;

    public List<PuzzleReward> puzzleRewards = null;

    public List<int> puzzles;
    private string _displayWords;
    private string _words;
    public string words { get { return _words; } }

    public string displayWords
    {
        get{return _displayWords;}
        set
        {
            // Both strings are upper-cased, and words also drops spaces, so "ab c" gives "AB C"
            // and "ABC". A null value throws here.
            _displayWords = value.ToUpper();
            _words = displayWords.Replace(" ", string.Empty).ToUpper();
        }
    }

    private int[] _frameOffset = null;
    public int[] frameOffset
    {
        get
        {
            // Computed once and cached. Each digit of begin from the lowest up, taken mod 7, swaps
            // its slot with slot 0 when nonzero; the loop stops at 10 or below, so the leading
            // digit is skipped. Example: begin 1234 swaps slot 0 with slots 4, 3, then 2, giving
            // {2,1,3,4,0,5,6}.
            if (_frameOffset == null)
            {
                _frameOffset = new int[] { 0, 1, 2, 3, 4, 5, 6 };
                for (long v = this.begin; v > 10; v /= 10)
                {
                    int value = (int)(v % 10) % 7;
                    if (value != 0)
                    {
                        int tmp = _frameOffset[0];
                        _frameOffset[0] = _frameOffset[value];
                        _frameOffset[value] = tmp;
                    }
                }
            }
            return _frameOffset;
        }
    }

    public char CharacterAt(int index)
    {
        // Only alphabet events return a letter, indexed into the space-free words. Any other case
        // returns '\0'.
        if(puzzleType == PuzzleType.ALPHABET && !string.IsNullOrEmpty(_words) && index >= 0 && index < _words.Length)
        {
            return _words[index];
        }
        return '\0';
    }

    public static bool EventIsHolding
    {
        get { return SharedData.instance.puzzleEvent != null && SharedData.instance.puzzleEvent.IsOK; }
    }

    public bool IsShowingSocialPower
    {
        get
        {
            // Example: after setting 60, this stays true until more than 60 whole seconds have
            // passed since then. A value of zero or less is never shown.
            return _socialPowerRemainSeconds > 0 && (int)(DateTime.Now - _socialPowerRemainSecondsSettingTime).TotalSeconds <= _socialPowerRemainSeconds;
        }
    }
}


public class PuzzleReward
{
    public int count;
    public EventReward reward;
}

public class PuzzleEventResult
{
    public List<int> gainPuzzles;
    public int gainVal;
    public int gainRewardCount;
    public EventReward reward;
}
