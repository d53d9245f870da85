/*
 * Static extension helpers: DOTween pops for camera colour and transform scale, float-to-text time
 * formatters, small numeric comparisons, and a weighted random index pick.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// Contains useful extensions 
public static class CustomStaticExtensions
{
    #region extensions

    public static void DOPopColor(this Camera camera, Color newColor)
    {
        // Killing the running tween first keeps repeated calls from stacking colour tweens.
        camera.DOKill();
        camera.DOColor(newColor, 0.35f);
    }

    public static void DOPop(this Transform target)
    {
        target.DOKill();
        // Resetting the scale before punching means a pop that interrupts another pop starts from
        // normal size, not from a half-punched scale.
        target.localScale = Vector3.one;
        target.DOPunchScale(Vector3.one * 0.1f, 0.5f, 1, 0);
    }

    public static string FormatTime(this float value) //mmss
    {
        if (value < 0) value = 0;

        // For example, 125.7 gives 2 minutes and 5 seconds, shown as "02:05". Minutes past 99
        // print with more digits.
        var minutes = (int) (value / 60);
        var seconds = (int) (value % 60);

        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    public static string FormatTimeFull(this float value)
    {
        if (value < 0) value = 0;

        var minutes = (int) (value / 60);
        var seconds = (int) (value % 60);
        // The hundredths are the fractional part times 100, truncated, so the value is 0 to 99.
        var hundredths = (int) ((value - (int) value) * 100);

        return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, hundredths);
    }

    public static string FormatTimeLong(this float value)
    {
        if (value < 0) value = 0;

        // The result is whole milliseconds as plain digits; for example, 1.5 becomes "1500".
        return string.Empty + (int) (value * 1000);
    }

    public static bool InRange(this float value, Vector2 range)
    {
        return value >= range.x && value <= range.y;
    }

    public static Vector2 Part(this Vector4 vector, bool secondPart)
    {
        return secondPart ? new Vector2(vector.z, vector.w) : new Vector2(vector.x, vector.y);
    }

    /// <summary>
    /// Returns the smaller value without changing f, so callers must reassign, as in x =
    /// x.AssignIfLower(y).
    /// </summary>
    public static float AssignIfLower(this float f, float newF)
    {
        return f > newF ? newF : f;
    }

    public static float AssignIfHigher(this float f, float newF)
    {
        return f < newF ? newF : f;
    }
    #endregion
    
    // given a list of likelihood, returns a picked element
    public static int WeightedRandom(this List<int> weights)
    {
        int totalsum = 0;
        for (int i = 0; i < weights.Count; i++)
            totalsum += weights[i];
        // The int overload excludes its max, so the pick lies in 0..totalsum-1. For weights {2,3},
        // picks 0-1 give 0 and picks 2-4 give 1.
        int numberPicked = Random.Range(0, totalsum);

        totalsum = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            // Each index owns the slice [running total, running total + weight), so a zero weight
            // can never be picked.
            if (numberPicked < totalsum + weights[i])
                return i;
            totalsum += weights[i];
        }

        // This is reached when the list is empty or every weight is 0; the pick is then 0 and no
        // slice contains it.
        return 0;
    }
}
