/*
 * Keeps pools of pre-made FX objects keyed by FXID, built from serialized pool entries on Awake.
 * CallFX activates a free instance, records its start position and optional parent, and queues it.
 * LateUpdate plays every queued instance and empties the queue, so an effect starts at the end of
 * the frame it was requested in, and callers can configure it, for example with Setup, in between.
 * An instance is free when it is inactive in the hierarchy and not queued; when none is free, the
 * pool grows by one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorlara.FX {
    public class FXPooling : MonoBehaviour {
        /// <summary>
        /// Set by the first FXPooling to wake; a later one keeps that reference but still builds
        /// its own pools.
        /// </summary>
        public static FXPooling instance;

        [SerializeField]
        private PoolMetaData[] poolsMeta;

        private Dictionary<FXID, List<FXAnim>> pools = new Dictionary<FXID, List<FXAnim>>();
        private List<FXAnim> playAtEndOfFrame = new List<FXAnim>();
        public GameObject PoolRoot { get; private set; }

        private void Awake() {
            if (instance == null) {
                instance = this;
            }

            Init();
        }

        public void Init() {
            PoolRoot = new GameObject("FX Pool Root");

            int i;

            // A duplicate FXID is logged and skipped, so only its first entry is used.
            for (i = 0; i < poolsMeta.Length; i++) {
                var meta = poolsMeta[i];

                if (pools.ContainsKey(meta.fxId)) {
                    Debug.LogError("Trying to make two " + meta.fxId + " FX", gameObject);
                    continue;
                }

                var list = new List<FXAnim>();

                for (int j = 0; j < meta.poolSize; j++) {
                    list.Add(Instantiate(meta.fxAnim, PoolRoot.transform));
                }

                // All copies start inactive under the pool root, which marks them free.
                foreach (var item in list) {
                    item.gameObject.SetActive(false);
                }

                pools.Add(meta.fxId, list);
            }
        }

        public static T CallFX<T>(FXID requestedFxId, Vector3 position = default, Transform parent = null) where T : FXAnim {
            var anim = instance.InternalCallFX<T>(requestedFxId, position, parent);

            // The check requires the exact runtime type, so an instance of a subclass of T is also
            // rejected, logged and returned as null.
            if (anim != null && anim.GetType() != typeof(T)) {
                Debug.LogError("FX is Type " + anim.GetType() + " but " + typeof(T) + " was requested", instance.gameObject);
                return null;
            }

            return (T)anim;
        }

        public static FXAnim CallFX(FXID requestedFxId, Vector3 position, Transform parent = null) {
            return instance.InternalCallFX<FXAnim>(requestedFxId, position, parent);
        }

        private FXAnim InternalCallFX<T>(FXID requestedFxId, Vector3 position, Transform parent) where T : FXAnim {
            List<FXAnim> listOfAnims = null;

            if (!pools.TryGetValue(requestedFxId, out listOfAnims)) {
                Debug.LogError("There is no " + requestedFxId + " FX Pool", gameObject);
                return null;
            }

            FXAnim element = null;

            foreach (var item in listOfAnims) {
                // An instance placed under an inactive parent is not active in the hierarchy, so
                // the queue check keeps one requested earlier in the frame from being handed out
                // twice.
                if (!item.gameObject.activeInHierarchy && !playAtEndOfFrame.Contains(item)) {
                    element = item;
                    break;
                }
            }

            if (element == null) {
                Debug.LogWarning("Not enough effect prefabs in the pool for " + requestedFxId.ToString() + " .Spawning more...");

                // Grows the pool by one copy of the first entry with the requested id.
                for (int i = 0; i < poolsMeta.Length; i++) {
                    var meta = poolsMeta[i];

                    if (meta.fxId == requestedFxId) {
                        element = Instantiate(meta.fxAnim, PoolRoot.transform);
                        listOfAnims.Add(element);
                        break;
                    }
                }
            }

            element.gameObject.SetActive(true);
            element.SetStartPos(position);

            // Reparents only when a parent is given.
            if (parent != null) {
                element.transform.parent = parent;
            }

            playAtEndOfFrame.Add(element);
            return element;
        }

        /// <summary>
        /// Runs after Update, so every request made during the frame has been queued and configured
        /// before it plays.
        /// </summary>
        private void LateUpdate() {
            foreach (var item in playAtEndOfFrame) {
                item.Play(item.StartPos);
            }

            playAtEndOfFrame.Clear();
        }

        /// <summary>
        /// Sets an effect object active or inactive and plays or stops its ParticleSystem to match,
        /// then returns that system.
        /// </summary>
        private ParticleSystem ConfigureEffect(GameObject effect, bool enabled) {
            effect.SetActive(enabled);

            ParticleSystem system = effect.GetComponent<ParticleSystem>();

            if (enabled) {
                system.Play();
            }
            else {
                system.Stop();
            }

            return system;
        }

        [Serializable]
        public class PoolMetaData {
            public FXID fxId;
            public FXAnim fxAnim;
            public int poolSize = 8;
        }
    }
}
