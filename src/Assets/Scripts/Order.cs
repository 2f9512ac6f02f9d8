/*
 * Serializable record of one order: the design it asks for, how many are needed and made, the time
 * left, its progress flags and a coin multiplier. Only designId is saved, so after loading the
 * design reference has to be looked up again by id.
 */
using System;

using Lorlara;

[Serializable]
public class Order
{
    /// <summary>
    /// Skipped by serialization; Orders.DelayedLoad restores it from designId.
    /// </summary>
    [NonSerialized]
    public Design design; //Reference
    public string designId;
    public int amountNeeded, amountMade;
    public float timeRemaining;
    public bool started, completed;
    public int coinBonus = 3;

    public Order(Design design, int amount, float time, int coinBonus)
    {
        this.design = design;
        this.amountNeeded = amount;
        this.timeRemaining = time;
        this.coinBonus = coinBonus;
    }

    /// <summary>
    /// Example: a price of 10 with 4 needed and a bonus of 3 gives 120.
    /// </summary>
    public long SellingPriceOfOrder { get { return design.SellingPriceWithBonuses * amountNeeded * coinBonus; } }
}
