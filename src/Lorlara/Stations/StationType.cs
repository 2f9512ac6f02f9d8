/*
 * Lists station kinds. None marks a saved design with no station, and TimeSimulation skips Sell
 * stations.
 */
namespace Lorlara
{
    public enum StationType
    {
        None,
        Research,
        Spin,
        Dye,
        Knit,
        QA,
        Prepare,
        Sell
    }
}
