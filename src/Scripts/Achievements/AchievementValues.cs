/*
 * Names the four counters that achievements track: taps, items sold, total level and orders
 * shipped.
 */
namespace Lorlara
{
    public enum AchievementValues
    {
        Taps,
        ItemsSold,
        TotalLevel,
        OrderShipped
    }
}
