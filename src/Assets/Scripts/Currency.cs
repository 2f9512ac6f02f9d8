/*
 * Names the two currencies the game counts: coins and buttons.
 */
namespace Lorlara
{
    public enum Currency
    {
        Coins,
        Buttons
    }
}
