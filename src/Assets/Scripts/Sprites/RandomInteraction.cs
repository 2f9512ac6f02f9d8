/*
 * Calls Interact on the IInteractable found on the same object at random intervals, for as long as
 * the object stays active.
 */
using System.Collections;
using UnityEngine;
using Lorlara.Sprites;


    public class RandomInteraction : MonoBehaviour
    {
        IInteractable interactable;
        [SerializeField] float minTime = 20, maxTime = 60;

        private void Awake()
        {
            interactable = GetComponent<IInteractable>();
        }
        // Use this for initialization
        void Start()
        {
            StartCoroutine(RanInteraction());
        }

        IEnumerator RanInteraction()
        {
            while (true)
            {
                // Float Random.Range, so each wait is a fresh value between minTime and maxTime
                // seconds, 20 to 60 by default.
                yield return new WaitForSeconds(Random.Range(minTime, maxTime));
                interactable.Interact();
            }
        }
    }
