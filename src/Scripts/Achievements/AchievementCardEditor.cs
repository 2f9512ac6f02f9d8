/*
 * Fills one achievement card's UI from a TempAchivementData entry: title, icon, a background
 * sprite chosen by completion, a fill bar and a progress label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorlara
{
    public class AchievementCardEditor : MonoBehaviour
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text progressText;
        [SerializeField] private Image icon;
        [SerializeField] private Image background;
        [SerializeField] private Image progressFill;

        public void UpdateInfo(TempAchivementData data, Sprite completedSprite, Sprite toDoSprite)
        {
            float target = data.data.targetFloat;

            titleText.text = data.data.title;
            icon.sprite = data.data.icon;
            background.sprite = data.completed ? completedSprite : toDoSprite;
            // A completed entry, or a target of zero or less, shows a full bar without dividing;
            // otherwise a curValue of 30 against a target of 120 gives 0.25, and values past the
            // target clamp to 1.
            progressFill.fillAmount = data.completed || target <= 0 ? 1f : Mathf.Clamp(data.curValue / target, 0f, 1f);
            progressText.text = data.completed ? "COMPLETED!" : NumberDisplay.GetDisplay(data.curValue) + "/" + NumberDisplay.GetDisplay(target);
        }
    }
}
