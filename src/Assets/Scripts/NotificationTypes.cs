/*
 * Lists the three notification kinds: Comeback, Order and Expire.
 */
namespace Lorlara
{
    public enum NotificationTypes
    {
        Comeback,
        Order,
        Expire
    }
}
