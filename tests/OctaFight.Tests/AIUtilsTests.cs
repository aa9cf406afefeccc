/*
 * Checks that AIUtils.WeightedRandom returns only indices whose weight is positive, reaches both
 * positive indices within 500 draws, and throws ArgumentOutOfRangeException for a negative weight
 * or an empty array; the assembly attribute runs all test classes one at a time.
 */
using System;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OctaFight.Tests
{
    public class AIUtilsTests
    {
        [Fact]
        public void WeightedRandomNeverPicksAZeroWeightAndRejectsBadWeights()
        {
            int[] picks = Enumerable.Range(0, 500).Select(_ => AIUtils.WeightedRandom(new[] { 0, 3, 0, 1 })).ToArray();

            Assert.DoesNotContain(0, picks);
            Assert.DoesNotContain(2, picks);
            Assert.Contains(1, picks);
            Assert.Contains(3, picks);
            Assert.Throws<ArgumentOutOfRangeException>(() => AIUtils.WeightedRandom(new[] { 1, -1 }));
            Assert.Throws<ArgumentOutOfRangeException>(() => AIUtils.WeightedRandom(Array.Empty<int>()));
        }
    }
}
