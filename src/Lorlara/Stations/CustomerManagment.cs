/*
 * Moves a single customer transform between the counter and an exit point with eased walks. The
 * counter position is wherever the customer stands at Awake. MarkCustomerForLeaving restarts a
 * Leave coroutine that walks the customer out and hides them; if asked, it then waits and walks
 * the same customer back in as the next one.
 */
using System.Collections;
using UnityEngine;

namespace Lorlara
{
    public class CustomerManagment : MonoBehaviour
    {
        public static CustomerManagment instance;

        [SerializeField] private Transform customer;
        [SerializeField] private Transform exitPoint;
        [SerializeField] private float walkTime = 1f;
        [SerializeField] private float timeBetweenCustomers = 1.5f;

        private Vector3 counterPosition;

        private void Awake()
        {
            instance = this;
            counterPosition = customer.position;
        }

        public void MarkCustomerForLeaving(bool sendNextCustomer)
        {
            // Stops any walk or wait already running, so repeated calls restart from the
            // customer's current position instead of two walks competing.
            StopAllCoroutines();
            StartCoroutine(Leave(sendNextCustomer));
        }

        private IEnumerator Leave(bool sendNextCustomer)
        {
            yield return Walk(customer.position, exitPoint.position);
            customer.gameObject.SetActive(false);

            if (!sendNextCustomer)
            {
                yield break;
            }

            yield return new WaitForSeconds(timeBetweenCustomers);
            customer.gameObject.SetActive(true);
            yield return Walk(exitPoint.position, counterPosition);
        }

        private IEnumerator Walk(Vector3 from, Vector3 to)
        {
            float t = 0;
            while (t < walkTime)
            {
                t += Time.deltaTime;
                // Clamping maps a last frame that overshoots walkTime to 1. The line after the
                // loop then snaps exactly to the target, which also covers a walkTime of 0 or
                // less, where the loop never runs.
                customer.position = Vector3.Lerp(from, to, UCurve.EaseInOut(Mathf.Clamp(t / walkTime, 0f, 1f)));
                yield return null;
            }
            customer.position = to;
        }
    }
}
