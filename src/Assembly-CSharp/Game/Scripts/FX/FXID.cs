/*
 * Names the pooled visual effects; GameScene builds one template per value, named "Fx" plus the
 * value.
 */
namespace Lorlara.FX {
    public enum FXID {
        Tap,
        Pointer,
        FlyFromTo,
        SmallStarBurst,
        CashOut
    }
}
