using System.IO;
using Xunit;

[Collection("engine")]
public class SaveTests
{
    static void Boot() { World.Make(typeof(CryptoController), typeof(SaveModel), typeof(OptionsController), typeof(AudioController)); }

    [Fact]
    public void ValuesComeBackAfterAFreshLoadFromTheSameFolder()
    {
        string data = World.Fresh();
        Boot();
        Assert.True(SaveModel.Instance.LoadMethod());
        OptionsController.Instance.ToggleScientific();
        OptionsController.Instance.ChangeSFXVolume();
        Assert.True(File.Exists(Path.Combine(data, "ISavableGlobal.sav")));

        World.Fresh(data);
        Boot();
        Assert.False(SaveModel.Instance.LoadMethod());
        Assert.True(OptionsController.Instance.showScientific);
        Assert.Equal(0, OptionsController.Instance.optionVolume);
        Assert.Equal(2, SaveModel.Instance.GetSaveCount(typeof(ISavableGlobal)));
    }

    [Fact]
    public void MissingSaveStartsANewGameAndTheFileIsEncrypted()
    {
        string data = World.Fresh();
        Boot();
        Assert.True(SaveModel.Instance.LoadMethod());
        Assert.False(OptionsController.Instance.showScientific);
        OptionsController.Instance.ToggleScientific();
        string text = File.ReadAllText(Path.Combine(data, "ISavableGlobal.sav"));
        Assert.DoesNotContain("showScientific", text);
    }

    [Fact]
    public void NothingIsSavedBeforeTheLoad()
    {
        string data = World.Fresh();
        Boot();
        SaveModel.Instance.Save();
        Assert.False(File.Exists(Path.Combine(data, "ISavableGlobal.sav")));
    }
}
