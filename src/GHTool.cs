using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using MiniJSON;

/// <summary>
/// The game's shared helpers: text formatting, value conversion from saves, server replies and
/// info docs, CSV rows, and the UI tweens (moves, scales and fades through LeanTween).
/// </summary>
public static class GHTool
{
	private const float UI_MOVE_TIME = 0.3f;
	private const float DEFAULT_TWEEN_TIME = 0.3f;

	#region Strings

	/// <summary>
	/// string.Format that gives the format back unchanged when its placeholders do not match the
	/// arguments, so a bad translation never throws.
	/// </summary>
	public static string Format(this string format, params object[] args)
	{
		if (format == null)
			return string.Empty;
		try
		{
			return string.Format(format, args);
		}
		catch (FormatException)
		{
			return format;
		}
	}

	public static string ReplaceStringInString(this string text, string oldValue, string newValue)
	{
		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
			return text;
		return text.Replace(oldValue, newValue ?? string.Empty);
	}

	public static string GetEnumString<T>(this T value) where T : IConvertible
	{
		return value.ToString();
	}

	/// <summary>
	/// The enum value of that name (or number); default(T) when the text names none.
	/// </summary>
	public static T GetEnum<T>(string name)
	{
		T result;
		TryConvert(name, out result);
		return result;
	}

	/// <summary>
	/// Big numbers for display. Below 1000 the value is shown as is, with up to two decimals when
	/// showDecimals is set, otherwise floored to a whole number. From 1000 up it is cut to three
	/// digits before the point and two after (never rounded up) with a suffix: K, M, B, T, then
	/// aa (1e15), ab, ... az, ba, ... With the scientific option on, values from 1e15 are shown
	/// as mantissa and power of ten instead of letters ("1.2e15" rather than "1.2aa").
	/// </summary>
	public static string ShowDoubleInShortString(double value, bool showDecimals = true)
	{
		if (double.IsNaN(value) || double.IsInfinity(value))
			return value.ToString(CultureInfo.InvariantCulture);
		if (value < 0)
			return "-" + ShowDoubleInShortString(-value, showDecimals);
		if (value < 1000)
			return showDecimals ? Truncate2(value).ToString("0.##", CultureInfo.InvariantCulture) : Math.Floor(value).ToString("0", CultureInfo.InvariantCulture);

		if (value >= 1e15 && OptionsController.Instance != null && OptionsController.Instance.showScientific)
		{
			int exponent = (int)Math.Floor(Math.Log10(value));
			double mantissa = value / Math.Pow(10, exponent);
			if (mantissa >= 10) { mantissa /= 10; exponent++; }
			else if (mantissa < 1) { mantissa *= 10; exponent--; }
			return Truncate2(mantissa).ToString("0.##", CultureInfo.InvariantCulture) + "e" + exponent;
		}

		int group = 0;
		double shortValue = value;
		while (shortValue >= 1000)
		{
			shortValue /= 1000;
			group++;
		}
		shortValue = Truncate2(shortValue);
		if (shortValue >= 1000)
		{
			shortValue /= 1000;
			group++;
		}
		string suffix;
		switch (group)
		{
			case 1: suffix = "K"; break;
			case 2: suffix = "M"; break;
			case 3: suffix = "B"; break;
			case 4: suffix = "T"; break;
			default:
				int letters = group - 5;
				suffix = string.Empty + (char)('a' + letters / 26) + (char)('a' + letters % 26);
				break;
		}
		return shortValue.ToString("0.##", CultureInfo.InvariantCulture) + suffix;
	}

	private static double Truncate2(double value)
	{
		return Math.Floor(value * 100 + 1e-9) / 100;
	}

	/// <summary>
	/// "2d 5h 3m", "5h 3m 20s" or "3m 20s"; a negative span shows as zero.
	/// </summary>
	public static string ShowTimeSpan(TimeSpan time)
	{
		if (time < TimeSpan.Zero)
			time = TimeSpan.Zero;
		if (time.TotalDays >= 1)
			return (int)time.TotalDays + "d " + time.Hours + "h " + time.Minutes + "m";
		if (time.TotalHours >= 1)
			return time.Hours + "h " + time.Minutes + "m " + time.Seconds + "s";
		return time.Minutes + "m " + time.Seconds + "s";
	}

	/// <summary>
	/// "mm:ss", the minutes counting the whole span.
	/// </summary>
	public static string ShowTimeSpanMinutesSeconds(TimeSpan time)
	{
		if (time < TimeSpan.Zero)
			time = TimeSpan.Zero;
		return ((int)time.TotalMinutes).ToString("00") + ":" + time.Seconds.ToString("00");
	}

	/// <summary>
	/// "1.0.5" gives 1.0: the major and minor parts as a number.
	/// </summary>
	public static double GetMajorAppVersion(string version)
	{
		string[] parts = version.Split('.');
		string major = parts.Length > 1 ? parts[0] + "." + parts[1] : parts[0];
		return double.Parse(major, CultureInfo.InvariantCulture);
	}

	public static void LogErrorInTestMode(string message)
	{
		if (GameModel.isTestMode)
			Debug.LogError(message);
	}

	#endregion

	#region Parsing

	/// <summary>
	/// One CSV row into its cells. A cell in double quotes may hold commas and line breaks, and ""
	/// inside it is one quote. A trailing '\r' is dropped.
	/// </summary>
	public static string[] ParseRow(string row)
	{
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		if (row.EndsWith("\r"))
			row = row.Substring(0, row.Length - 1);
		for (int i = 0; i < row.Length; i++)
		{
			char c = row[i];
			if (quoted)
			{
				if (c != '"')
					cell.Append(c);
				else if (i + 1 < row.Length && row[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else
					quoted = false;
			}
			else if (c == '"')
				quoted = true;
			else if (c == ',')
			{
				cells.Add(cell.ToString());
				cell.Length = 0;
			}
			else
				cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells.ToArray();
	}

	/// <summary>
	/// "180,500,1200" into its numbers; an empty text gives an empty list.
	/// </summary>
	public static List<int> ParseStringToListInt(string text)
	{
		List<int> list = new List<int>();
		if (string.IsNullOrEmpty(text))
			return list;
		foreach (string part in text.Split(','))
		{
			if (part.Trim().Length > 0)
				list.Add(int.Parse(part.Trim(), CultureInfo.InvariantCulture));
		}
		return list;
	}

	/// <summary>
	/// A JSON array into a typed list; entries that do not convert are left out.
	/// </summary>
	public static List<T> ParseJsonToList<T>(string json)
	{
		List<T> list = new List<T>();
		List<object> raw = Json.Deserialize(json) as List<object>;
		if (raw == null)
			return list;
		foreach (object item in raw)
		{
			T value;
			if (TryConvert(item, out value))
				list.Add(value);
		}
		return list;
	}

	#endregion

	#region Value conversion

	public static T GetValueOrDefault<T>(string key, Dictionary<string, object> dict, T defaultValue)
	{
		object raw;
		T value;
		if (dict != null && dict.TryGetValue(key, out raw) && TryConvert(raw, out value))
			return value;
		return defaultValue;
	}

	/// <summary>
	/// Like GetValueOrDefault with an empty value as the default: "" for text, a new empty
	/// object for classes such as lists, default(T) otherwise.
	/// </summary>
	public static T GetValueOrEmpty<T>(string key, Dictionary<string, object> dict)
	{
		return GetValueOrDefault(key, dict, EmptyValue<T>());
	}

	public static string GetStringFromDict(string key, Dictionary<string, object> dict)
	{
		return GetValueOrDefault(key, dict, string.Empty);
	}

	internal static T EmptyValue<T>()
	{
		if (typeof(T) == typeof(string))
			return (T)(object)string.Empty;
		if (!typeof(T).IsValueType && !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
			return Activator.CreateInstance<T>();
		return default(T);
	}

	/// <summary>
	/// Converts a stored or received value: the value itself when it already has the type; enums
	/// by name or number; DateTime from text (read as UTC); TimeSpan from text; numbers, bools
	/// and text through the invariant culture; lists, sets and dictionaries entry by entry.
	/// </summary>
	public static bool TryConvert<T>(object value, out T result)
	{
		object converted;
		if (TryConvert(value, typeof(T), out converted))
		{
			result = (T)converted;
			return true;
		}
		result = default(T);
		return false;
	}

	private static bool TryConvert(object value, Type type, out object result)
	{
		result = null;
		if (value == null)
			return false;
		if (type.IsInstanceOfType(value))
		{
			result = value;
			return true;
		}
		Type target = Nullable.GetUnderlyingType(type) ?? type;
		try
		{
			if (target.IsEnum)
			{
				if (value is string)
					return Enum.TryParse(target, ((string)value).Trim(), out result);
				result = Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				return true;
			}
			if (target == typeof(DateTime))
			{
				result = DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
				return true;
			}
			if (target == typeof(TimeSpan))
			{
				result = TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
				return true;
			}
			if (target == typeof(string))
			{
				result = Convert.ToString(value, CultureInfo.InvariantCulture);
				return true;
			}
			if (typeof(IConvertible).IsAssignableFrom(target) && value is IConvertible)
			{
				result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				return true;
			}
			Type[] args = target.IsGenericType ? target.GetGenericArguments() : Type.EmptyTypes;
			if (value is IDictionary && args.Length == 2 && typeof(IDictionary).IsAssignableFrom(target))
			{
				IDictionary dict = (IDictionary)Activator.CreateInstance(target);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					object k, v;
					if (!TryConvert(entry.Key, args[0], out k) || (!TryConvert(entry.Value, args[1], out v) && entry.Value != null))
						return false;
					dict[k] = v;
				}
				result = dict;
				return true;
			}
			if (value is IEnumerable && !(value is string) && args.Length == 1)
			{
				object collection = Activator.CreateInstance(target);
				System.Reflection.MethodInfo add = target.GetMethod("Add", args);
				foreach (object item in (IEnumerable)value)
				{
					object converted;
					if (!TryConvert(item, args[0], out converted))
						return false;
					add.Invoke(collection, new object[] { converted });
				}
				result = collection;
				return true;
			}
		}
		catch (Exception)
		{
		}
		return false;
	}

	#endregion

	#region Layout and tweens

	/// <summary>
	/// Layout values are given for the 9:16 screen (baseValue) and the 4:3 screen (value4by3);
	/// screens in between get a value in between, by their aspect.
	/// </summary>
	public static float ConvertBaseOnAspect(float baseValue, float value4by3)
	{
		float aspect = (float)Mathf.Min(Screen.width, Screen.height) / Mathf.Max(Screen.width, Screen.height);
		float t = Mathf.Clamp01((aspect - 9f / 16f) / (3f / 4f - 9f / 16f));
		return baseValue + (value4by3 - baseValue) * t;
	}

	public static Color getColorWithAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	public static void ScaleTo(this GameObject go, Vector3 scale, float time = DEFAULT_TWEEN_TIME, float delay = 0f)
	{
		LeanTween.scale(go, scale, time).setDelay(delay);
	}

	public static void MoveToLocal(GameObject go, Vector3 position, float time = DEFAULT_TWEEN_TIME, float delay = 0f, LeanTweenType ease = LeanTweenType.easeInOutCubic)
	{
		LeanTween.moveLocal(go, position, time).setDelay(delay).setEase(ease);
	}

	/// <summary>
	/// Slides a HUD element to the in or out position of its UILocationInfo (z kept), replacing
	/// any tween still running on it.
	/// </summary>
	public static void MoveUI(GameObject go, bool moveIn, bool ignoreTimeScale = false, Action onStartCallback = null, Action onCompleteCallback = null)
	{
		UILocationInfo location = go.GetComponent<UILocationInfo>();
		location.isIn = moveIn;
		Vector2 target = moveIn ? location.Pos_IN : location.Pos_OUT;
		LeanTween.cancel(go);
		LTDescr tween = LeanTween.moveLocal(go, new Vector3(target.x, target.y, go.transform.localPosition.z), UI_MOVE_TIME)
			.setEase(LeanTweenType.easeInOutCubic).setIgnoreTimeScale(ignoreTimeScale);
		if (onStartCallback != null)
			tween.setOnStart(onStartCallback);
		if (onCompleteCallback != null)
			tween.setOnComplete(onCompleteCallback);
	}

	public static void StopAnimation(GameObject go)
	{
		LeanTween.cancel(go);
	}

	public static void Fade(GameObject go, Color from, Color to, float time, float delay = 0f, bool ignoreTimeScale = false)
	{
		SetColor(go, from);
		LeanTween.value(go, (float t) => SetColor(go, Color.Lerp(from, to, t)), 0f, 1f, time)
			.setDelay(delay).setIgnoreTimeScale(ignoreTimeScale);
	}

	public static void FadeTo(GameObject go, Color to, float time, float delay = 0f, bool ignoreTimeScale = false, Action onStartCallback = null, Action onCompleteCallback = null)
	{
		Color from = GetColor(go);
		LTDescr tween = LeanTween.value(go, (float t) => SetColor(go, Color.Lerp(from, to, t)), 0f, 1f, time)
			.setDelay(delay).setIgnoreTimeScale(ignoreTimeScale);
		if (onStartCallback != null)
			tween.setOnStart(onStartCallback);
		if (onCompleteCallback != null)
			tween.setOnComplete(onCompleteCallback);
	}

	// The colour a fade works on: the object's 2D Toolkit sprite, else its sprite renderer.
	private static Color GetColor(GameObject go)
	{
		tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
		if (sprite != null)
			return sprite.color;
		SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
		return spriteRenderer != null ? spriteRenderer.color : Color.white;
	}

	private static void SetColor(GameObject go, Color color)
	{
		tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
		if (sprite != null)
		{
			sprite.color = color;
			return;
		}
		SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
			spriteRenderer.color = color;
	}

	#endregion
}
