/*
 * Holds tuning values for orders as a ScriptableObject asset, created from the Data/Orders
 * Settings menu, and exposes each serialized value through a read-only property.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OrderSettings.asset", menuName = "Data/Orders Settings")]
public class OrderSettings : ScriptableObject {
    /// <summary>
    /// Min and max fields pair up as ranges; with these defaults the coin bonus range collapses to
    /// the single value 2.
    /// </summary>
    [SerializeField] private int minCoinBonus = 2;
    [SerializeField] private int maxCoinBonus = 2;
    [SerializeField] private float minTimeBetweenOrders = 50f;
    /// <summary>
    /// Defaults span 50 to 600 for the time between orders and 240 to 270 per design; nothing here
    /// fixes the time unit.
    /// </summary>
    [SerializeField] private float maxTimeBetweenOrders = 600;
    [SerializeField] private float minTimePerDesign = 240;
    [SerializeField] private float maxTimePerDesign = 270;
    [SerializeField] private string startTakingOrdersFrom = "de_woolunderwear";

    /// <summary>
    /// Defaults give an order diversity of 3 and amounts from 5 to 10; no check keeps a min below
    /// its max.
    /// </summary>
    [SerializeField] private int orderDiversity = 3;
    [SerializeField] private int minAmount = 5;
    [SerializeField] private int maxAmount = 10;

    public int MinCoinBonus { get { return minCoinBonus; } }

    public int MaxCoinBonus { get { return maxCoinBonus; } }

    public float MinTimeBetweenOrders { get { return minTimeBetweenOrders; } }

    public float MaxTimeBetweenOrders {  get{return maxTimeBetweenOrders; } }

    public float MinTimePerDesign { get { return minTimePerDesign; } }

    public float MaxTimePerDesign {  get{ return maxTimePerDesign; } }

    public string StartTakingOrdersFrom { get { return startTakingOrdersFrom; } }

    public int OrderDiversity {  get{ return orderDiversity; } }

    public int MinAmount {  get{ return minAmount; } }

    public int MaxAmount {  get{ return maxAmount; } }
}
