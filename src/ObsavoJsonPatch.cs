using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json.Linq;

/// <summary>
/// Helpers for applying JSON patch style paths to Json.NET tokens.
/// </summary>
public static class ObsavoJsonPatch
{

	/// <summary>
	/// With strong set, the key must hold a JSON string; otherwise any present token is read as a
	/// string. On failure value is string.Empty.
	/// </summary>
	private static bool TryGetString(JObject obj, string key, out string value, bool strong)
	{
		JToken jToken;
		var got = obj.TryGetValue (key, out jToken);
		if (got && (!strong || jToken.Type == JTokenType.String)) {
			value = jToken.Value<string> ();
			return true;
		}
		value = string.Empty;
		return false;
	}

	private enum OperationType {
		Add,
		Move,
		Replace,
		Remove
	};

	private struct PatchOperation {
		public OperationType Type;
		public string Path;
		public string PathFrom;
		public JToken Value;
	};

	/// <summary>
	/// Splits a slash-separated path and unescapes "~1" to "/" before "~0" to "~", so "~01" becomes
	/// "~1" and not "/".
	/// </summary>
	private static List<string> SplitPatchPath(string pathStr) {
		List<string> pathParts = new List<string> (pathStr.Split ('/'));
		// Remove drops only the first empty part, which is the one before a leading slash.
		pathParts.Remove (string.Empty);
		for (int i=0, iend=pathParts.Count; i<iend; i++) {
			pathParts[i] = pathParts[i].Replace ("~1", "/").Replace ("~0", "~");
		}
		return pathParts;
	}

	/// <summary>
	/// Returns null when a key is missing or an array index is past the end.
	/// </summary>
	private static JToken EvaluatePath(JToken root, List<string> pathParts) {
		JToken jToken = root;
		foreach (var part in pathParts) {
			// We must count array element accessing!
			if (jToken.Type == JTokenType.Object) {
				var jObj = jToken as JObject;
				if (jObj != null) {
					jToken = jObj[part];
					if (jToken == null) {
						return null;
					}
				} else {
					return null;
				}
			} else {
				// Any non-object token is treated as an array, so a non-numeric part throws
				// FormatException here.
				int index = int.Parse(part);
				var jArr = jToken as JArray;
				if (jArr != null) {
					if (jArr.Count <= index) {
						return null;
					}
					jToken = jArr[index];
				} else {
					return null;
				}
			}
		}
		return jToken;
	}

}
