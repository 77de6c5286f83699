using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Writes and reads the two save files in Application.persistentDataPath: "ISavableGlobal.sav"
/// (every ISavable&lt;ISavableGlobal&gt; model in the scene) and "ISavableSystem.sav" (every
/// ISavable&lt;ISavableSystem&gt; model). A file holds one SaveDict per model, under the model's
/// class name, and the number of times it was saved. Values keep their types (objects are written
/// field by field), and the file is encrypted with CryptoController.
/// </summary>
public class SaveModel : Singleton<SaveModel>
{
	private const string SAVE_COUNT_KEY = "_saveCount";

	private static bool savingAllowed = true;

	// Nothing is saved before LoadMethod has filled the models, so their unloaded state never
	// replaces a save file.
	private bool loaded;
	private readonly Dictionary<Type, int> saveCounts = new Dictionary<Type, int>();

	// The server's values are synced on each save, and each time the clock is synced with the
	// server, so that they are read against the server's time.
	private void Awake()
	{
		if (GHTime.Instance != null)
			GHTime.Instance.ServerTimeSyncedDelegate += ServerTimeSyncedHandler;
	}

	private void OnDestroy()
	{
		if (GHTime.Instance != null)
			GHTime.Instance.ServerTimeSyncedDelegate -= ServerTimeSyncedHandler;
	}

	private void ServerTimeSyncedHandler(DateTime serverTime)
	{
		ServerSave.Sync();
	}

	#region Files

	private static string GetSaveFilePath(Type saveType)
	{
		return Path.Combine(Application.persistentDataPath, saveType.Name + ".sav");
	}

	public static void RemoveSaveFile(Type saveType)
	{
		string path = GetSaveFilePath(saveType);
		if (File.Exists(path))
			File.Delete(path);
	}

	/// <summary>
	/// Turns saving off (or back on) for the rest of the run, e.g. after a critical error.
	/// </summary>
	public static void AllowSaving(bool allow)
	{
		savingAllowed = allow;
	}

	/// <summary>
	/// Deletes the game's save (the system save stays) and starts again from the loading scene.
	/// </summary>
	public static void WipeAndRestart()
	{
		if (Instance != null)
			Instance.loaded = false;
		RemoveSaveFile(typeof(ISavableGlobal));
		SceneManager.LoadScene("LoadingScene");
	}

	/// <summary>
	/// How many times the file of that type (typeof(ISavableGlobal) or typeof(ISavableSystem))
	/// has been saved, over all runs; 0 for a new game.
	/// </summary>
	public int GetSaveCount(Type saveType)
	{
		int count;
		return saveCounts.TryGetValue(saveType, out count) ? count : 0;
	}

	#endregion

	#region Save and load

	/// <summary>
	/// Loads both files into the models. A model with nothing saved gets an empty SaveDict, so it
	/// takes its defaults. Returns true when there was no game save: a new game.
	/// </summary>
	public bool LoadMethod()
	{
		bool hadSave = Load<ISavableGlobal>();
		Load<ISavableSystem>();
		loaded = true;
		return !hadSave;
	}

	/// <summary>
	/// Writes the game's save and, with saveSystem, the system save, then syncs the server's
	/// values (ServerSave.Sync).
	/// </summary>
	public void Save(bool saveSystem = true)
	{
		if (!savingAllowed || !loaded)
			return;
		Write<ISavableGlobal>();
		if (saveSystem)
			Write<ISavableSystem>();
		ServerSave.Sync();
	}

	/// <summary>
	/// Saves, then sends the game's save file to the server with the reason (e.g. "Zendesk").
	/// </summary>
	public void UploadSaveToServer(string reason)
	{
		Save();
		string path = GetSaveFilePath(typeof(ISavableGlobal));
		if (File.Exists(path))
			ServerAPI.UploadSave(reason, File.ReadAllText(path), null);
	}

	private static List<ISavable<T>> FindModels<T>()
	{
		List<ISavable<T>> models = new List<ISavable<T>>();
		foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
		{
			if (behaviour is ISavable<T>)
				models.Add((ISavable<T>)behaviour);
		}
		return models;
	}

	private void Write<T>()
	{
		Dictionary<string, object> file = new Dictionary<string, object>();
		foreach (ISavable<T> model in FindModels<T>())
		{
			SaveDict<T> saveDict = new SaveDict<T>();
			model.SaveToSaveDict(saveDict);
			file[model.GetType().Name] = saveDict;
		}
		int count = GetSaveCount(typeof(T)) + 1;
		file[SAVE_COUNT_KEY] = count;
		string text = CryptoController.Instance.Encrypt(Convert.ToBase64String(Serialize(file)));
		File.WriteAllText(GetSaveFilePath(typeof(T)), text);
		saveCounts[typeof(T)] = count;
	}

	private bool Load<T>()
	{
		string path = GetSaveFilePath(typeof(T));
		Dictionary<string, object> file = null;
		if (File.Exists(path))
			file = (Dictionary<string, object>)Deserialize(Convert.FromBase64String(CryptoController.Instance.Decrypt(File.ReadAllText(path))));
		saveCounts[typeof(T)] = file != null ? (int)file[SAVE_COUNT_KEY] : 0;
		foreach (ISavable<T> model in FindModels<T>())
		{
			object section = null;
			if (file != null)
				file.TryGetValue(model.GetType().Name, out section);
			Dictionary<string, object> values = section as Dictionary<string, object>;
			model.LoadFromSaveDict(values != null ? new SaveDict<T>(values) : new SaveDict<T>());
		}
		return file != null;
	}

	#endregion

	#region Serialization

	// Each value is written as a tag (0 null, 1 value, 2 an object already written), then its type
	// (an index into the types met so far, and the type's name the first time), then its content:
	// primitives as invariant text, collections entry by entry, other objects field by field.
	// Unity objects and delegates are not saved (read back as null).

	private static byte[] Serialize(object root)
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			WriteValue(writer, root, new Dictionary<Type, int>(), new Dictionary<object, int>(ReferenceEqualityComparer.Instance));
			writer.Flush();
			return stream.ToArray();
		}
	}

	private static object Deserialize(byte[] bytes)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
			return ReadValue(reader, new List<Type>(), new List<object>());
	}

	private static void WriteValue(BinaryWriter w, object value, Dictionary<Type, int> types, Dictionary<object, int> written)
	{
		if (value == null || value is Delegate || value is UnityEngine.Object)
		{
			w.Write((byte)0);
			return;
		}
		Type type = value.GetType();
		if (!type.IsValueType && !(value is string))
		{
			int id;
			if (written.TryGetValue(value, out id))
			{
				w.Write((byte)2);
				w.Write(id);
				return;
			}
			written[value] = written.Count;
		}
		w.Write((byte)1);
		int typeIndex;
		if (types.TryGetValue(type, out typeIndex))
			w.Write(typeIndex);
		else
		{
			w.Write(types.Count);
			w.Write(type.AssemblyQualifiedName);
			types[type] = types.Count;
		}

		if (type.IsEnum)
			w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		else if (value is string)
			w.Write((string)value);
		else if (value is DateTime)
			w.Write(((DateTime)value).ToBinary());
		else if (value is TimeSpan)
			w.Write(((TimeSpan)value).Ticks);
		else if (type.IsPrimitive || value is decimal)
			w.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
		else if (value is Array)
		{
			w.Write(((Array)value).Length);
			foreach (object item in (Array)value)
				WriteValue(w, item, types, written);
		}
		else if (value is IDictionary)
		{
			w.Write(((IDictionary)value).Count);
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				WriteValue(w, entry.Key, types, written);
				WriteValue(w, entry.Value, types, written);
			}
		}
		else if (value is IEnumerable && AddMethod(type) != null)
		{
			List<object> items = new List<object>();
			foreach (object item in (IEnumerable)value)
				items.Add(item);
			w.Write(items.Count);
			foreach (object item in items)
				WriteValue(w, item, types, written);
		}
		else
		{
			List<FieldInfo> fields = Fields(type);
			w.Write(fields.Count);
			foreach (FieldInfo field in fields)
			{
				w.Write(field.Name);
				WriteValue(w, field.GetValue(value), types, written);
			}
		}
	}

	private static object ReadValue(BinaryReader r, List<Type> types, List<object> read)
	{
		byte tag = r.ReadByte();
		if (tag == 0)
			return null;
		if (tag == 2)
			return read[r.ReadInt32()];
		int typeIndex = r.ReadInt32();
		if (typeIndex == types.Count)
			types.Add(Type.GetType(r.ReadString(), true));
		Type type = types[typeIndex];
		int slot = -1;
		if (!type.IsValueType && type != typeof(string))
		{
			slot = read.Count;
			read.Add(null);
		}

		if (type.IsEnum)
			return Enum.ToObject(type, r.ReadInt64());
		if (type == typeof(string))
			return r.ReadString();
		if (type == typeof(DateTime))
			return DateTime.FromBinary(r.ReadInt64());
		if (type == typeof(TimeSpan))
			return new TimeSpan(r.ReadInt64());
		if (type.IsPrimitive || type == typeof(decimal))
			return Convert.ChangeType(r.ReadString(), type, CultureInfo.InvariantCulture);
		int count = r.ReadInt32();
		if (type.IsArray)
		{
			Array array = Array.CreateInstance(type.GetElementType(), count);
			read[slot] = array;
			for (int i = 0; i < count; i++)
				array.SetValue(ReadValue(r, types, read), i);
			return array;
		}
		if (typeof(IDictionary).IsAssignableFrom(type))
		{
			IDictionary dict = (IDictionary)Activator.CreateInstance(type);
			read[slot] = dict;
			for (int i = 0; i < count; i++)
			{
				object key = ReadValue(r, types, read);
				dict[key] = ReadValue(r, types, read);
			}
			return dict;
		}
		MethodInfo add = typeof(IEnumerable).IsAssignableFrom(type) ? AddMethod(type) : null;
		if (add != null)
		{
			object collection = Activator.CreateInstance(type);
			read[slot] = collection;
			for (int i = 0; i < count; i++)
				add.Invoke(collection, new object[] { ReadValue(r, types, read) });
			return collection;
		}
		object obj = RuntimeHelpers.GetUninitializedObject(type);
		if (slot >= 0)
			read[slot] = obj;
		List<FieldInfo> fields = Fields(type);
		for (int i = 0; i < count; i++)
		{
			string name = r.ReadString();
			object fieldValue = ReadValue(r, types, read);
			FieldInfo field = fields.Find(f => f.Name == name);
			if (field != null)
				field.SetValue(obj, fieldValue);
		}
		return obj;
	}

	private static MethodInfo AddMethod(Type type)
	{
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
		{
			if (method.Name == "Add" && method.GetParameters().Length == 1)
				return method;
		}
		return null;
	}

	private static List<FieldInfo> Fields(Type type)
	{
		List<FieldInfo> fields = new List<FieldInfo>();
		for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsNotSerialized)
					fields.Add(field);
			}
		}
		return fields;
	}

	#endregion
}
