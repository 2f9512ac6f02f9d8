/*
 * A component that holds a Designer reference and a range name string.
 */
using Lorlara;

public class RangeButton : UnityEngine.MonoBehaviour
{
    public Designer designer;
    public string designRange;

    public void Press()
    {

    }
}
