/*
 * In-game panel: a tap on the start area hides that area and starts the game, and the level
 * labels, progress bar and score text follow LevelManager and GamePlayManager events. The tap area
 * comes back on every level initialization.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class GamePlayUi : UiPanel
{
    public EventTrigger tapToStartTrigger;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI currentLevelText;
    public TextMeshProUGUI nextLevelText;
    public Image levelBarImage;

    public override void Init()
    {
        Show(true);

        var pointerDown = new EventTrigger.Entry() {eventID = EventTriggerType.PointerDown};
        pointerDown.callback.AddListener(eventData =>
        {
            tapToStartTrigger.gameObject.SetActive(false);
            GamePlayManager.Instance.StartGame();
        });
        tapToStartTrigger.triggers.Add(pointerDown);

        LevelManager.Instance.onLevelCreated += () =>
        {
            currentLevelText.text = $"{GamePlayManager.CurrentLevel}";
            nextLevelText.text = $"{GamePlayManager.CurrentLevel + 1}";
            // Fill is the completed share of the level's path length, recomputed here and on every
            // score change.
            levelBarImage.fillAmount = LevelManager.Instance.CompletedPathLength / LevelManager.Instance.TotalLevelLength;
        };

        GamePlayManager.Instance.onLevelInitialized += (int level) =>
        {
            tapToStartTrigger.gameObject.SetActive(true);
        };

        GamePlayManager.Instance.onScoreChanged += (int score) =>
        {
            levelBarImage.fillAmount = LevelManager.Instance.CompletedPathLength / LevelManager.Instance.TotalLevelLength;
            scoreText.text = $"{score}";
        };
    }

    protected override void Show(bool show)
    {
        base.Show(show);
        // The tap area is re-enabled whether the panel is being shown or hidden.
        tapToStartTrigger.gameObject.SetActive(true);

    }
}
