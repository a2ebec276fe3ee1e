/*
 * Game-over panel: it appears with the score when the game ends, and lets the player either
 * continue from a chosen stage or give up and restart from stage 0. The optional plus and minus
 * buttons change the stage choice, which the property keeps in range and mirrors on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


[System.Serializable]
public class GameOverUi : UiPanel
{
    public Button continueButton;
    public Button giveUpButton;
    public TextMeshProUGUI title;
    public TextMeshProUGUI scoreText;


    private int _selectedStageIndex;
    private int SelectedStageIndex
    {
        get
        {
            // Without a stage label the getter reports 0, so Continue then restarts from stage 0
            // just as Give Up does.
            if (!stageIndexText)
                return 0;
            return _selectedStageIndex;
        }
        set
        {
            // Values are kept between 1 and the level's obstacle stage count (LevelManager.stageCount), so an index of 0 is raised to 1.
            _selectedStageIndex = Mathf.Clamp(value, 1, LevelManager.Instance.stageCount);

            if(stageIndexText)
                stageIndexText.text = _selectedStageIndex.ToString();
        }
    }
    public Button increaseStageIndexButton;
    public Button decreaseStageIndexButton;
    public TextMeshProUGUI stageIndexText;

    public override void Init()
    {
        Show(false);
        GamePlayManager.Instance.onGameOver += (score, currentStage) =>
        {
            // Setting through the property clamps the stage and updates the label before the panel
            // shows.
            SelectedStageIndex = currentStage;
            scoreText.text = score.ToString();
            Show(true);
        };

        continueButton.onClick.AddListener(() =>
        {
            Show(false);
            GamePlayManager.Instance.InitializeLevel(SelectedStageIndex, false);
        });

        giveUpButton.onClick.AddListener(() =>
        {
            Show(false);
            GamePlayManager.Instance.InitializeLevel(0, false);
        });

        if(increaseStageIndexButton)
            increaseStageIndexButton.onClick.AddListener(() => { SelectedStageIndex++; });
        
        
        if(decreaseStageIndexButton)
            decreaseStageIndexButton.onClick.AddListener(() => { SelectedStageIndex--; });
        
    }
}
