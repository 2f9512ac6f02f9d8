/*
 * Pairs a levelToLoad number with a decoration root object, marked serializable so it can sit in a
 * list; GameScene fills three of them with 5, 10 and 15.
 */
using System;
using UnityEngine;

namespace Lorlara.UI
{
    [Serializable]
    public class Decor
    {
        public int levelToLoad;
        public GameObject decorRoot;
    }
}
