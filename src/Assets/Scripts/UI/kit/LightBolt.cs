/*
 * Shows the bolt object on every enable only if PlayerProgression allows skipping.
 */
using UnityEngine;

public class Lightingbolt : MonoBehaviour
{
    [SerializeField] GameObject bolt;

    private void OnEnable()
    {
        Check();
    }

    void Check ()
    {
        bolt.SetActive(Lorlara.PlayerProgression.instance.AllowSkipping);
    }
}
