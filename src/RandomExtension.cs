using UnityEngine;

public static class RandomExtension
{
    /// <summary>
    /// Picks an index with a chance in proportion to its weight; a weight of zero is never picked.
    /// </summary>
    public static int FitnessProportionateSelection(float[] weights)
    {
        float total = 0f;
        for (int i = 0; i < weights.Length; i++)
        {
            total += weights[i];
        }

        float roll = Random.Range(0f, total);
        int lastWeighted = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] <= 0f)
            {
                continue;
            }

            lastWeighted = i;
            if (roll < weights[i])
            {
                return i;
            }

            roll -= weights[i];
        }

        // Range(float, float) can return total itself, which no weight lies below.
        return lastWeighted;
    }

    public static int WeightedFloatsSingleRoll(float[] weights)
    {
        return FitnessProportionateSelection(weights);
    }

    /// <summary>
    /// True with chance probability (0..1).
    /// </summary>
    public static bool WeightedBool(float probability)
    {
        return Random.value < probability;
    }
}
