/*
 * Tracks a timed combo chain. Each AddCombo call continues the chain if it comes within comboDelay
 * seconds (2 by default) of the previous match; otherwise the chain restarts, and the count wraps
 * to 0 after 10. Expiry is checked only when AddCombo or CurrentCombo is called, not every frame.
 */
using UnityEngine;

public class IngameCombo
{
    float timeLastMatchBlock;
    int comboCount;
    int dailyMissionComboCount;

    float comboDelay = 2f;
    const int minComboCount = 0;
    const int maxComboCount = 10;
    const int minDisplayComboEffect = 2;
    const int maxDisplayComboEffect = 10;
    const int dailyMissionCombo = 5;

    private void CalculateComboTime()
    {
        // Example: with the last match at 10.0s and the 2s delay, a call at 12.1s resets the
        // count, while one at 11.9s keeps it.
        if (timeLastMatchBlock + comboDelay < Time.time)
        {
            comboCount = 0;
        }
    }

    public int DailyMissionCombos
    {
        get
        {
            return dailyMissionComboCount;
        }
    }

    public void ResetCombo()
    {
        comboCount = 0;
        timeLastMatchBlock = Time.time;
    }

    public int AddCombo()
    {
        CalculateComboTime();

        comboCount = comboCount + 1;
        // The eleventh straight match returns 0 instead of 11.
        if (comboCount > maxComboCount)
        {
            comboCount = 0;
        }
        timeLastMatchBlock = Time.time;

        // This counts only on landing exactly on 5, so each climb through 5 scores once.
        if (comboCount == dailyMissionCombo)
        {
            ++dailyMissionComboCount;
        }

        return comboCount;
    }

    public void AddComboDelay(float amount)
    {
        timeLastMatchBlock += amount;
    }

    public void SetComboDelay(float delay)
    {
        comboDelay = delay;
    }

    public float RemainComboTime
    {
        get
        {
            return (timeLastMatchBlock + comboDelay) - Time.time;
        }
    }
    public int CurrentCombo
    {
        get
        {
            CalculateComboTime();
            return comboCount;
        }
    }

    public bool ReachMaxCombo
    {
        get
        {
            // This reads the raw count without an expiry check, unlike CurrentCombo.
            return comboCount == maxComboCount;
        }
    }

    public bool DisplayComboEffect(int count)
    {
        return (count >= minDisplayComboEffect && count <= maxDisplayComboEffect);
    }
}
