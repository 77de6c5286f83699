using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// A reply of the game's server. The server answers a JSON object
/// {"success": bool, "error_code": string, "error_message": string, "data": {...}}; the getters
/// read "data". A request that did not reach the server fails with ErrorCode "Unknown", or with
/// the HTTP status ("404") when the reply carried one. Sender is what the caller passed along
/// with the request. Nested objects and lists of objects in the data are read as responses too.
/// </summary>
public class ServerResponse
{
	private readonly Dictionary<string, object> data;

	public bool IsSuccess { get; private set; }
	public string ErrorCode { get; private set; }
	public string ErrorMessage { get; private set; }
	public object Sender { get; private set; }

	public ServerResponse(string text, string error, object sender)
	{
		Sender = sender;
		ErrorCode = string.Empty;
		ErrorMessage = string.Empty;
		data = new Dictionary<string, object>();
		if (error != null)
		{
			string status = error.Length >= 3 && char.IsDigit(error[0]) && char.IsDigit(error[1]) && char.IsDigit(error[2]) ? error.Substring(0, 3) : "Unknown";
			ErrorCode = status;
			ErrorMessage = error;
			return;
		}
		Dictionary<string, object> reply = string.IsNullOrEmpty(text) ? null : Json.Deserialize(text) as Dictionary<string, object>;
		if (reply == null)
		{
			ErrorCode = "Unknown";
			ErrorMessage = "Invalid server reply";
			return;
		}
		IsSuccess = GHTool.GetValueOrDefault("success", reply, false);
		ErrorCode = GHTool.GetValueOrDefault("error_code", reply, string.Empty);
		ErrorMessage = GHTool.GetValueOrDefault("error_message", reply, string.Empty);
		data = GHTool.GetValueOrDefault("data", reply, data);
	}

	public ServerResponse(Dictionary<string, object> data, object sender)
	{
		this.data = data;
		Sender = sender;
		IsSuccess = true;
		ErrorCode = string.Empty;
		ErrorMessage = string.Empty;
	}

	public Dictionary<string, object> GetData()
	{
		return data;
	}

	public bool ContainsKey(string key)
	{
		return data.ContainsKey(key);
	}

	public T GetValueOrDefault<T>(string key, T defaultValue)
	{
		return GHTool.GetValueOrDefault(key, data, defaultValue);
	}

	public T GetValueOrEmpty<T>(string key)
	{
		return GHTool.GetValueOrEmpty<T>(key, data);
	}

	public string GetString(string key, string defaultValue)
	{
		return GHTool.GetValueOrDefault(key, data, defaultValue);
	}

	/// <summary>
	/// The list under key, or null when there is none.
	/// </summary>
	public List<object> GetList(string key)
	{
		object value;
		return data.TryGetValue(key, out value) ? value as List<object> : null;
	}

	public List<int> GetIntList(string key)
	{
		return GetValueOrDefault<List<int>>(key, null);
	}

	public ServerResponse GetServerResponse(string key)
	{
		object value;
		Dictionary<string, object> dict = data.TryGetValue(key, out value) ? value as Dictionary<string, object> : null;
		return dict != null ? new ServerResponse(dict, Sender) : null;
	}

	public List<ServerResponse> GetServerResponseList(string key)
	{
		List<object> list = GetList(key);
		if (list == null)
			return null;
		List<ServerResponse> responses = new List<ServerResponse>();
		foreach (object item in list)
		{
			Dictionary<string, object> dict = item as Dictionary<string, object>;
			if (dict != null)
				responses.Add(new ServerResponse(dict, Sender));
		}
		return responses;
	}

	public override string ToString()
	{
		return "ServerResponse success: " + IsSuccess + ", error: " + ErrorCode + " " + ErrorMessage + ", data: " + Json.Serialize(data);
	}
}
