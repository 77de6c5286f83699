/// <summary>
/// Marks the game's save file (progress, options, ...); its models implement ISavable&lt;ISavableGlobal&gt;.
/// </summary>
public interface ISavableGlobal : ISavable<ISavableGlobal>
{
}
