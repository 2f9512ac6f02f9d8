/*
 * A serializable save record for one design: its id, plus its unlock and research flags.
 */
using System;

namespace Lorlara
{
    [Serializable]
    public class DesignSaveData
    {
        public string id;
        public bool unlocked;
        public bool researching;
        public bool researched;
    }
}
