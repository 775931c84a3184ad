/*
 * Draws integers from min up to but not including max from one shared Random, locked per call.
 */
using System;

public static class JalririaRandom
{
    private static Random random = new Random();

    public static int Range(int min, int max)
    {
        lock (random)
        {
            return random.Next(min, max);
        }
    }
}
