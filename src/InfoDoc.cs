using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One info doc: a CSV table whose first row names the columns. Rows are counted from 0 after
/// that header; blank lines are skipped. A quoted cell may hold commas, quotes ("") and line
/// breaks. Missing cells read as "".
/// </summary>
public class InfoDoc
{
	private readonly string name;
	private readonly Dictionary<string, int> columns = new Dictionary<string, int>();
	private readonly List<List<string>> rows = new List<List<string>>();

	public InfoDoc(string name, string csvText)
	{
		this.name = name;
		string record = null;
		foreach (string rawLine in csvText.Split('\n'))
		{
			string line = rawLine.EndsWith("\r") ? rawLine.Substring(0, rawLine.Length - 1) : rawLine;
			record = record == null ? line : record + "\n" + line;
			// An odd number of quotes so far means a quoted cell goes on to the next line.
			if (record.Split('"').Length % 2 == 0)
				continue;
			AddRecord(record);
			record = null;
		}
		if (record != null)
			AddRecord(record);
	}

	private void AddRecord(string record)
	{
		if (record.Trim().Length == 0)
			return;
		string[] cells = GHTool.ParseRow(record);
		if (columns.Count == 0)
		{
			for (int i = 0; i < cells.Length; i++)
			{
				if (!columns.ContainsKey(cells[i].Trim()))
					columns[cells[i].Trim()] = i;
			}
			return;
		}
		rows.Add(new List<string>(cells));
	}

	public int GetRowCount()
	{
		return rows.Count;
	}

	/// <summary>
	/// The cells of a row, in column order (the first column included).
	/// </summary>
	public List<string> GetRow(int row)
	{
		return rows[row];
	}

	/// <summary>
	/// The text of a cell; "" when the row or column does not exist.
	/// </summary>
	public string GetCellString(int row, string column)
	{
		int index;
		if (row < 0 || row >= rows.Count || !columns.TryGetValue(column, out index) || index >= rows[row].Count)
			return string.Empty;
		return rows[row][index];
	}

	/// <summary>
	/// Reads a cell as T (numbers in the invariant culture, enums by name, bools as true/false).
	/// Fails for a missing or empty cell and for text that does not convert; value is then empty
	/// ("" for text, default otherwise) and, with logError, the failure is logged.
	/// </summary>
	public bool TryGetCell<T>(int row, string column, out T value, bool logError = true)
	{
		string cell = GetCellString(row, column);
		if (cell.Length > 0 && GHTool.TryConvert(typeof(T) == typeof(string) ? cell : cell.Trim(), out value))
			return true;
		value = GHTool.EmptyValue<T>();
		if (logError)
			Debug.LogError("InfoDoc " + name + ": row " + row + " column " + column + " cannot be read as " + typeof(T).Name + " (\"" + cell + "\")");
		return false;
	}

	public T TryGetCellOrDefault<T>(int row, string column, T defaultValue)
	{
		T value;
		return TryGetCell(row, column, out value, false) ? value : defaultValue;
	}
}
