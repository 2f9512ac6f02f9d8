/*
 * Serializable data for a purchasable pack: its name and how many buttons, coins, chocolate bars,
 * coffee and bananas it holds.
 */
using System;

namespace Lorlara
{
    [Serializable]
    public class Pack
    {
        public string packName;
        public int buttons;
        public long coins;
        public int chocolateBars;
        public int coffee;
        public int bananas;
    }
}
