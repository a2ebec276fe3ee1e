/*
 * Level-complete panel: it stays hidden until a level is completed, then shows that level's
 * number, and its button hides the panel and calls InitializeLevel with stage 0 and true.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class LevelCompletedUi : UiPanel
{
    public Button nextLevelButton;
    public TextMeshProUGUI title;

    public override void Init()
    {
        Show(false);

        GamePlayManager.Instance.onLevelCompleted += (level) =>
        {
            title.text = $"Lvl {level} Completed";
            Show(true);
        };

        nextLevelButton.onClick.AddListener(() =>
        {
            Show(false);
            GamePlayManager.Instance.InitializeLevel(0, true);
        });
    }
}
