/*
 * Picks an index at random, with each index's chance proportional to its integer weight, using one
 * shared Random that is created on first use.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

public static class AIUtils
{
    private static Random s_Rnd;
    
    /// <summary>
    /// Pick an item randomly, weighted based on an array of weights
    /// </summary>
    /// <param name="weights"></param>
    /// <returns></returns>
    public static int WeightedRandom([NotNull] IList<int> weights)
    {
        if (s_Rnd == null)
            s_Rnd = new Random();
        
        if (weights == null)
            throw new ArgumentNullException(nameof(weights));
        
        // Total up the weights
        if (weights.Count == 0)
            throw new ArgumentOutOfRangeException(nameof(weights));
        // Running totals of the weights: for weights {2,0,3} this holds {2,2,5}, and checked
        // addition throws OverflowException if the total passes int.MaxValue.
        List<int> sumOfWeights = new List<int>();
        for (int i = 0; i < weights.Count; i++)
        {
            if (weights[i] < 0)
                throw new ArgumentOutOfRangeException(nameof(weights));
            int previousSum = (sumOfWeights.Count > 0) ? sumOfWeights[sumOfWeights.Count-1] : 0;
            int lastSum = checked(previousSum + weights[i]);
            sumOfWeights.Add(lastSum);
        }

        // Pick a random item based on weights
        int randomWeight = s_Rnd.Next(sumOfWeights[sumOfWeights.Count -1]);
        // randomWeight lies in [0,total); with {2,0,3} and a draw of 3, index 0 fails (2>3 is
        // false, leaving 1), index 1 fails (0>1), and index 2 is returned since 3>1, so zero
        // weights are never picked.
        for (int itemIndex = 0; itemIndex < weights.Count; itemIndex++)
        {
            if (weights[itemIndex] > randomWeight)
            {
                return itemIndex;
            }
            randomWeight -= weights[itemIndex];
        }

        // Reached only when every weight is zero: Next(0) returns 0 and no weight exceeds it.
        throw new Exception();
    }
}
