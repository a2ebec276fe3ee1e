using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartBuildsTheSavedLevelAndShowsTapToStart()
    {
        GamePlayManager.CurrentLevel = 2;
        var scene = Scene.Build();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal("2", scene.gamePlayUi.currentLevelText.text);
        Assert.True(scene.gamePlayUi.tapToStartTrigger.gameObject.activeSelf);
        Assert.False(scene.gameOverUi.panel.activeSelf);
    }
}
