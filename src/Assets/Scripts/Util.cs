/*
 * Gives one coin effect per decimal digit of a coin gain, at least 1 and at most 10; for example,
 * 999 coins give 3.
 */
using System;

namespace Lorlara
{
    public static class Util
    {
        public static int GetCoinFXCountForCoinGain(long coins)
        {
            return Math.Min(10, (int)Math.Log10(Math.Max(1L, coins)) + 1);
        }
    }
}
