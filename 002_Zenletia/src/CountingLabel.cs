/*
 * Counts a UILabel's number from its current value, or from zero, to a target over a set time. An
 * optional delay comes first, and the number is shown with a fixed count of decimals between
 * prefix and suffix text. StartLabelCounting sets up the run, and Update waits out the delay and
 * steps the value each frame. When the value reaches the target, Update clears the run flag and
 * calls EndEvent once. SetValue shows a value at once, with no counting and no surrounding text.
 */
using System;
using UnityEngine;

public class CountingLabel : MonoBehaviour
{
    private UILabel label;
    public string previousWord;
    public string rearWord;
    /// <summary>
    /// The step size is taken from the distance to this start value, not to the current value, so
    /// the count moves at a constant rate.
    /// </summary>
    private float initialValue;
    private float valueNum;
    private float destinationNum;
    private int decimalPoint;
    private float playTime;
    private float speed;
    public Action EndEvent;
    private bool showCounting;
    private float delayTime;

    private void Start()
    {
        this.label = base.gameObject.GetComponent<UILabel>();
    }

    private void Update()
    {
        if (this.showCounting)
        {
            // Only the delay overload sets delayTime; the other overloads leave any remaining
            // delay in place.
            if (this.delayTime > 0f)
            {
                this.delayTime -= Time.deltaTime;
            }
            else if (this.destinationNum != this.valueNum)
            {
                this.ShowLabelCounting();
            }
            else
            {
                // The flag is cleared before EndEvent is called, so the callback can start a new
                // count.
                this.showCounting = false;
                if (this.EndEvent != null)
                {
                    this.EndEvent();
                }
            }
        }
    }

    private void ShowLabelCounting()
    {
        // For example, counting from 0 to 100 with playTime 2 and deltaTime 0.02 gives a step of 1
        // per frame, so about 100 frames.
        this.speed = Mathf.Abs(this.destinationNum - this.initialValue) * Time.deltaTime / this.playTime;
        if (this.destinationNum > this.valueNum)
        {
            // The step is clamped so the value lands exactly on the target, which lets Update's
            // equality test end the run.
            if (this.valueNum + this.speed > this.destinationNum)
            {
                this.speed = this.destinationNum - this.valueNum;
            }
            this.valueNum += this.speed;
        }
        else
        {
            if (this.valueNum - this.speed < this.destinationNum)
            {
                this.speed = Mathf.Abs(this.destinationNum - this.valueNum);
            }
            this.valueNum -= this.speed;
        }
        // With decimalPoint 2 the format is "N2", so 1234.5 shows with group separators and two
        // decimals in the current culture.
        this.label.text = this.previousWord + this.valueNum.ToString("N" + this.decimalPoint.ToString()) + this.rearWord;
    }

    public void StartLabelCounting(bool doInitial, float destVal, int decimalPointCount, float time)
    {
        // Without doInitial, counting goes on from the value now shown.
        this.initialValue = this.valueNum;
        if (doInitial)
        {
            this.initialValue = 0f;
            this.valueNum = 0f;
        }
        this.destinationNum = destVal;
        this.decimalPoint = decimalPointCount;
        this.playTime = time;
        this.showCounting = true;
    }

    public void StartLabelCounting(bool doInitial, float destVal, int decimalPointCount, float time, float delay)
    {
        this.delayTime = delay;
        this.initialValue = this.valueNum;
        if (doInitial)
        {
            this.initialValue = 0f;
            this.valueNum = 0f;
        }
        this.destinationNum = destVal;
        this.decimalPoint = decimalPointCount;
        this.playTime = time;
        this.showCounting = true;
    }

    public void StartLabelCounting(bool doInitial, string previous, float destVal, string rear, int decimalPointCount, float time)
    {
        this.initialValue = this.valueNum;
        if (doInitial)
        {
            this.initialValue = 0f;
            this.valueNum = 0f;
        }
        // The prefix and suffix set here stay in place for later runs that use the other
        // overloads.
        this.previousWord = previous;
        this.destinationNum = destVal;
        this.rearWord = rear;
        this.decimalPoint = decimalPointCount;
        this.playTime = time;
        this.showCounting = true;
    }

    public void SetValue(float val)
    {
        this.valueNum = val;
        this.initialValue = val;
        // The label is looked up here as well, because SetValue may run before Start.
        if (this.label == null)
        {
            this.label = base.gameObject.GetComponent<UILabel>();
        }
        // The text is always written with no decimals and without the prefix or suffix.
        this.label.text = this.valueNum.ToString("N0");
    }
}
