/*
 * Starts the play scene through World and checks the GameController load flags, the save file a
 * quit writes, the pause that saves and schedules phone notifications, the Escape quit dialog, and
 * a restart through the loading scene. World.Start returns the data folder, and passing that
 * folder to a later World.Start is what makes the second run load the earlier save rather than
 * start a new game.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BootTests
{
    [Fact]
    public void PlaySceneLoadsANewGameThenItsSaveOnTheNextRun()
    {
        string data = World.Start("PlayScene", seconds: 3f);
        Assert.True(GameController.isGameLoaded);
        Assert.True(GameController.isNewGame);
        Assert.Equal(0, Engine.ExceptionCount);
        Assert.NotNull(HUD.Instance);
        Engine.Quit();
        // One step runs after the quit before the save file is looked for.
        Engine.Step();
        Assert.True(File.Exists(Path.Combine(data, "ISavableGlobal.sav")));

        // Same data folder as the first run, so isNewGame must now be false.
        World.Start("PlayScene", data, 3f);
        Assert.True(GameController.isGameLoaded);
        Assert.False(GameController.isNewGame);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void PauseSavesAndEscapeOpensTheQuitDialogWhoseOkQuits()
    {
        string data = World.Start("PlayScene", seconds: 3f);
        string save = Path.Combine(data, "ISavableGlobal.sav");
        // Three seconds of play alone write no save; the pause below is what writes it.
        Assert.False(File.Exists(save));
        Engine.SendPause(true);
        Assert.True(File.Exists(save));
        // n => true only requires that at least one notification is scheduled while paused.
        Assert.Contains(Phone.ScheduledNotifications, n => true);
        Engine.SendPause(false);
        Assert.Empty(Phone.ScheduledNotifications);

        Engine.PressKey(KeyCode.Escape);
        Engine.Step(2);
        Engine.PressKey(KeyCode.Escape);
        Engine.Step(2);
        AlertPanelScript[] panels = Object.FindObjectsOfType<AlertPanelScript>();
        Assert.Single(panels);
        // Read before the yes click, so the quit's own save shows as an increase.
        int saves = SaveModel.Instance.GetSaveCount(typeof(ISavableGlobal));
        panels[0].yesButton.SimulateClick();
        Engine.Step();
        Assert.True(Engine.QuitRequested);
        Assert.True(SaveModel.Instance.GetSaveCount(typeof(ISavableGlobal)) > saves);
    }

    [Fact]
    public void RestartGameSavesAndComesBackWithTheSameProgress()
    {
        string data = World.Start("PlayScene", seconds: 3f);
        // Gives the restart a changed setting to carry over; it must read true after the reload.
        OptionsController.Instance.ToggleScientific();
        GameController.Instance.RestartGame();
        Engine.Step(5);
        Object.FindObjectOfType<LoadingScene>().LoadPlayScene();
        Engine.RunSeconds(3f);
        Assert.True(GameController.isGameLoaded);
        Assert.False(GameController.isNewGame);
        Assert.True(OptionsController.Instance.showScientific);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
