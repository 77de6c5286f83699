/*
 * Saving is checked against World data folders. Option changes made in one run come back when a
 * new run starts from the same folder. The global save file holds no field name in plain text. A
 * SaveModel that has never loaded writes no file.
 */
using System.IO;
using Xunit;

[Collection("engine")]
public class SaveTests
{
    [Fact]
    public void ValuesComeBackAfterAFreshLoadFromTheSameFolder()
    {
        string data = World.Start("PlayScene", seconds: 3f);
        Assert.True(GameController.isNewGame);
        OptionsController.Instance.ToggleScientific();
        OptionsController.Instance.ChangeSFXVolume();
        int saves = SaveModel.Instance.GetSaveCount(typeof(ISavableGlobal));

        World.Start("PlayScene", data, 3f);
        Assert.False(GameController.isNewGame);
        Assert.True(OptionsController.Instance.showScientific);
        // A single ChangeSFXVolume call from a new game's setting reads back as 0 after the
        // reload.
        Assert.Equal(0, OptionsController.Instance.optionVolume);
        Assert.True(SaveModel.Instance.GetSaveCount(typeof(ISavableGlobal)) >= saves);
    }

    [Fact]
    public void TheSaveFileIsEncrypted()
    {
        string data = World.Start("PlayScene", seconds: 3f);
        OptionsController.Instance.ToggleScientific();
        string text = File.ReadAllText(Path.Combine(data, "ISavableGlobal.sav"));
        Assert.DoesNotContain("showScientific", text);
    }

    [Fact]
    public void NothingIsSavedBeforeTheLoad()
    {
        string data = World.Fresh();
        World.Make(typeof(CryptoController), typeof(SaveModel));
        SaveModel.Instance.Save();
        Assert.False(File.Exists(Path.Combine(data, "ISavableGlobal.sav")));
    }
}
