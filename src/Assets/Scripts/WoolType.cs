/*
 * Lists wool types. SheepManager casts array indexes to this enum, so the order Wool, FineWool,
 * SuperFineWool, Silk matches its per-sheep arrays.
 */
namespace Lorlara
{
    public enum WoolType
    {
        Wool,
        FineWool,
        SuperFineWool,
        Silk
    }
}
