/*
 * Produces a value that moves linearly from a start to an end over a set time after an optional
 * delay, advanced by one call per frame. FadeIn and FadeOut wrap it as the alpha of a white color.
 * Each instance holds one tween's state, and the first call fixes the delay, start and end.
 */
using UnityEngine;

public class ctgTween 
{
    private float preDelayInSeconds;
    private float preDelayLeft;

    private float startFloat;
    private float endFloat;
    public float currentFloat;

    private float factor;


    private bool initialized = false;


    public Color FadeIn(float preDelayInSeconds, float effectLength)
    {
        return new Color(1, 1, 1, Float(preDelayInSeconds, effectLength, 0, 1));
    }
    public Color FadeOut(float preDelayInSeconds, float effectLength)
    {
        return new Color(1, 1, 1, Float(preDelayInSeconds, effectLength, 1, 0));
    }

    /// <summary>
    /// After the first call the delay, start and end arguments are ignored, but effectLength is
    /// read on every call. Each step is |start−end|·deltaTime/effectLength: going from 0 to 1 over
    /// 2 seconds at 0.02-second frames adds 0.01 per call, and clamping stops exactly at the end
    /// value.
    /// </summary>
    public float Float(float preDelayInSeconds, float effectLength, float start, float end)
    {
        if (initialized == false)
        {
            this.preDelayInSeconds = preDelayInSeconds;
            this.preDelayLeft = preDelayInSeconds;

            this.startFloat = start;
            this.currentFloat = start;
            this.endFloat = end;

            this.factor = Mathf.Abs(start - end);

            this.initialized = true;
            // The first call only records its arguments and returns the start value without
            // advancing.
            return startFloat;
        }
        else
        {


            // Wait for predelay to expire
            this.preDelayLeft = Mathf.Clamp(this.preDelayLeft - Time.deltaTime, 0, this.preDelayInSeconds);

            if (this.preDelayLeft == 0)
            {
                if (this.currentFloat < this.endFloat)
                {
                    currentFloat = Mathf.Clamp(this.currentFloat + (this.factor * (Time.deltaTime / effectLength)), this.startFloat, this.endFloat);
                }
                else if (this.currentFloat > this.endFloat)
                {
                    currentFloat = Mathf.Clamp(this.currentFloat - (this.factor * (Time.deltaTime / effectLength)), this.endFloat, this.startFloat);
                }
            }
            return currentFloat;
        }
    }

    public override string ToString()
    {
        return this.preDelayInSeconds.ToString() + ":" + this.preDelayLeft.ToString() + "-" + "[" + this.startFloat.ToString() + ":" + this.endFloat.ToString() + ":" + this.currentFloat.ToString() + "]";
    }

}
