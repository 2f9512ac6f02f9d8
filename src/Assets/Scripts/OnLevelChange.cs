/*
 * Declares OnLevelChange, a callback type with no parameters and no return value.
 */
namespace Lorlara
{
    public delegate void OnLevelChange();
}
