/// <summary>
/// Marks the system save file (purchases), kept apart from the game's save.
/// </summary>
public interface ISavableSystem : ISavable<ISavableSystem>
{
}
