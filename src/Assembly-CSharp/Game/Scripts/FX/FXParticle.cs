/*
 * Plays its ParticleSystem at the requested position and returns to the pool after the system's
 * duration plus its start lifetime multiplier, so the last particles can fade out first.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara.FX {
    public class FXParticle : FXAnim {
        private ParticleSystem ps;

        public override void Awake() {
            base.Awake();
            ps = GetComponent<ParticleSystem>();
        }

        protected override IEnumerator PlayRoutine(Vector3 position) {
            transform.position = position;
            ps.Play();

            yield return new WaitForSeconds(ps.main.duration + ps.main.startLifetimeMultiplier);
            CleanUp();
        }
    }
}
