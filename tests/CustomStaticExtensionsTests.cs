/*
 * Checks the float and list extensions. The time formats truncate to whole units and show negative
 * times as zeros. A weighted random index is picked in proportion to each weight, never lands on a
 * zero weight, and gives 0 for an empty list. A Vector4 range splits into its first two or its
 * last two components.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CustomStaticExtensionsTests
{
    [Fact]
    public void TimeFormatsTruncateAndClamp()
    {
        Assert.Equal("01:15", 75.9f.FormatTime());
        Assert.Equal("00:00", (-2f).FormatTime());
        // 75.456 seconds is 1 minute, 15 seconds and 45 hundredths; the extra thousandth is
        // dropped, not rounded.
        Assert.Equal("01:15:45", 75.456f.FormatTimeFull());
        Assert.Equal("00:00:00", (-1f).FormatTimeFull());
        // 2.5 seconds is shown as 2500 whole milliseconds.
        Assert.Equal("2500", 2.5f.FormatTimeLong());
        Assert.Equal("0", (-3f).FormatTimeLong());
    }

    [Fact]
    public void WeightedRandomPicksByCumulativeWeight()
    {
        UnityEngine.Random.InitState(7);
        var picks = Enumerable.Range(0, 3000).Select(_ => new List<int> { 2, 3 }.WeightedRandom()).ToList();
        Assert.All(picks, p => Assert.InRange(p, 0, 1));
        // Draws 0..4: 0 and 1 give the first, 2, 3 and 4 the second.
        Assert.InRange(picks.Count(p => p == 0), 1100, 1300);
        var skipping = Enumerable.Range(0, 3000).Select(_ => new List<int> { 1, 0, 4 }.WeightedRandom()).ToList();
        Assert.DoesNotContain(1, skipping);
        // Weights 1, 0 and 4 make five draws, so index 0 should take about 3000 / 5 = 600 picks.
        Assert.InRange(skipping.Count(p => p == 0), 500, 700);
        Assert.DoesNotContain(0, Enumerable.Range(0, 300).Select(_ => new List<int> { 0, 3 }.WeightedRandom()));
        Assert.Equal(0, new List<int>().WeightedRandom());
    }

    [Fact]
    public void PartGivesTheFirstOrTheSecondHalf()
    {
        var range = new UnityEngine.Vector4(0, 0.3f, 0.7f, 1);
        Assert.Equal(new UnityEngine.Vector2(0, 0.3f), range.Part(false));
        Assert.Equal(new UnityEngine.Vector2(0.7f, 1), range.Part(true));
    }
}
