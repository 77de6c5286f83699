/// <summary>
/// A model that writes its state into a save file and reads it back. T names the file:
/// ISavableGlobal (the game's save) or ISavableSystem (the system save). SaveModel finds every
/// such model in the scene on each save and load.
/// </summary>
public interface ISavable<T>
{
	void SaveToSaveDict(SaveDict<T> saveDict);
	void LoadFromSaveDict(SaveDict<T> saveDict);
}
