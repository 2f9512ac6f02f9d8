/*
 * Base class for pooled effects. Play activates the object and runs the subclass's PlayRoutine as
 * a coroutine hosted on FXPooling.instance. CleanUp stops that coroutine, hides the object and
 * re-parents it under the pool root.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara.FX
{
    public abstract class FXAnim : MonoBehaviour
    {
        public Vector3 StartPos { get; private set; }
        protected Coroutine routineCache;

        public void SetStartPos(Vector3 startPos) => StartPos = startPos;

        public virtual void Awake()
        {
            
        }

        public void Play(Vector3 position)
        {
            gameObject.SetActive(true);
            routineCache = FXPooling.instance.StartCoroutine(PlayRoutine(position));
            StartPos = position;
        }

        public void CleanUp()
        {
            if (routineCache != null)
            {
                FXPooling.instance.StopCoroutine(routineCache);
                routineCache = null;
            }
            gameObject.SetActive(false);
            transform.SetParent(FXPooling.instance.PoolRoot.transform);
        }

        protected abstract IEnumerator PlayRoutine(Vector3 position);
    }
}
