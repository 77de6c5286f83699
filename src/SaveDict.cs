using System.Collections.Generic;

/// <summary>
/// The values one model keeps in a save file (T names the file). Values are read back with their
/// saved types; the getters also convert values that came from the server (numbers, enum names,
/// date text) as GHTool.TryConvert does.
/// </summary>
public class SaveDict<T> : Dictionary<string, object>
{
	public SaveDict()
	{
	}

	public SaveDict(Dictionary<string, object> values) : base(values)
	{
	}

	public U GetValueOrDefault<U>(string key, U defaultValue)
	{
		return GHTool.GetValueOrDefault(key, this, defaultValue);
	}

	public U GetValueOrEmpty<U>(string key)
	{
		return GHTool.GetValueOrEmpty<U>(key, this);
	}
}
