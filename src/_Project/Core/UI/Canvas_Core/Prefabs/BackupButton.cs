/*
 * Lets other code fire the assigned button's onClick listeners through Press.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackupButton : MonoBehaviour
{
	[SerializeField] Button button;

	public void Press()
    {
		button.onClick.Invoke();
    }
}
