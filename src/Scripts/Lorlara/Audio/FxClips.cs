/*
 * Names sound-effect clips; MAX follows the 19 clip names, so its value, 19, equals their count
 * and can size a per-clip array or bound a loop.
 */
namespace Lorlara
{
    public enum FxClips
    {
        Click,
        Tab_Open,
        Tab_Close,
        Select_Mc,
        ThrowItem,
        CatchItem,
        ProgressWork,
        Sheep_Bleat,
        Customer_Talk,
        SaleComplete,
        ResearchComplete,
        LevelUp_Grandad,
        LevelUp_Dad,
        LevelUp_Gran,
        LevelUp_Mc,
        LevelUp_Mum,
        LevelUp_Brother,
        LevelUp_Global,
        LevelUp_Item,
        MAX
    }
}
