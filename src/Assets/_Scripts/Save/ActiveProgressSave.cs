using System.Collections.Generic;
using UnityEngine;

namespace Lorlara {
    [System.Serializable]
    public class ActiveProgressSave {
        /// <summary>
        /// Set on every save from savedActiveDesigns and the salt. The queue isn't hashed.
        /// </summary>
        public string checksum;

        // The currently active designs and the queue
        public List<SavedActiveDesign> savedActiveDesigns = new List<SavedActiveDesign>();

        public List<string> queue = new List<string>();
    }
}
