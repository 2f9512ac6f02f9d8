/*
 * Forwards an interaction with the box to Orders, which opens the order tab.
 */
using UnityEngine;

public class OrdersBox : MonoBehaviour, IInteractable
{
    [SerializeField] Orders orders;

    public void Interact()
    {
        orders.BoxTapped();
    }
}
