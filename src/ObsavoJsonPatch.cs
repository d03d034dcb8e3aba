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


	/// <summary>
	/// Applies a patch, an array of operations, to root in order. Each operation has "op" (add,
	/// move, replace or remove), "path", "from" for move and "value" for add and replace; an
	/// empty path is the root itself. Returns false at the first operation that can't be read or
	/// applied, with the operations before it already applied.
	/// </summary>
	public static bool ApplyPatch(ref JToken root, JToken patch) {
		var operations = patch as JArray;
		if (operations == null) {
			Debug.LogError("Json patch is not an array of operations!");
			return false;
		}
		foreach (var operationToken in operations) {
			PatchOperation operation;
			if (!ReadOperation(operationToken as JObject, out operation)) {
				Debug.LogError("Bad json patch operation: " + operationToken);
				return false;
			}
			if (!ApplyOperation(ref root, operation)) {
				Debug.LogError("Failed to apply json patch operation: " + operationToken);
				return false;
			}
		}
		return true;
	}

	private static bool ReadOperation(JObject obj, out PatchOperation operation) {
		operation = new PatchOperation();
		string op;
		if (obj == null || !TryGetString(obj, "op", out op, true) || !TryGetString(obj, "path", out operation.Path, true)) {
			return false;
		}
		switch (op) {
		case "add":
			operation.Type = OperationType.Add;
			break;
		case "move":
			operation.Type = OperationType.Move;
			break;
		case "replace":
			operation.Type = OperationType.Replace;
			break;
		case "remove":
			operation.Type = OperationType.Remove;
			break;
		default:
			return false;
		}
		if (operation.Type == OperationType.Move && !TryGetString(obj, "from", out operation.PathFrom, true)) {
			return false;
		}
		if (operation.Type == OperationType.Add || operation.Type == OperationType.Replace) {
			if (!obj.TryGetValue("value", out operation.Value)) {
				return false;
			}
		}
		return true;
	}

	private static bool ApplyOperation(ref JToken root, PatchOperation operation) {
		switch (operation.Type) {
		case OperationType.Add:
			return AddValue(ref root, operation.Path, operation.Value.DeepClone(), true);
		case OperationType.Replace:
			return AddValue(ref root, operation.Path, operation.Value.DeepClone(), false);
		case OperationType.Remove:
			return RemoveValue(root, operation.Path) != null;
		case OperationType.Move:
			var value = RemoveValue(root, operation.PathFrom);
			return value != null && AddValue(ref root, operation.Path, value, true);
		}
		return false;
	}

	/// <summary>
	/// Puts the value at the path. Adding sets an object's member whether or not it exists and
	/// inserts into an array ("-" appends); replacing needs the member or element to exist.
	/// </summary>
	private static bool AddValue(ref JToken root, string path, JToken value, bool add) {
		var pathParts = SplitPatchPath(path);
		if (pathParts.Count == 0) {
			root = value;
			return true;
		}
		var key = pathParts[pathParts.Count - 1];
		pathParts.RemoveAt(pathParts.Count - 1);
		var parent = EvaluatePath(root, pathParts);

		var parentObj = parent as JObject;
		if (parentObj != null) {
			if (!add && parentObj[key] == null) {
				return false;
			}
			parentObj[key] = value;
			return true;
		}

		var parentArr = parent as JArray;
		if (parentArr != null) {
			if (add && key == "-") {
				parentArr.Add(value);
				return true;
			}
			int index;
			if (!int.TryParse(key, out index) || index < 0 || index > parentArr.Count || !add && index == parentArr.Count) {
				return false;
			}
			if (add) {
				parentArr.Insert(index, value);
			} else {
				parentArr[index] = value;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes the value at the path out of its object or array and returns it; null when there is
	/// no such value.
	/// </summary>
	private static JToken RemoveValue(JToken root, string path) {
		var pathParts = SplitPatchPath(path);
		if (pathParts.Count == 0) {
			return null;
		}
		var key = pathParts[pathParts.Count - 1];
		pathParts.RemoveAt(pathParts.Count - 1);
		var parent = EvaluatePath(root, pathParts);

		var parentObj = parent as JObject;
		if (parentObj != null) {
			var value = parentObj[key];
			if (value != null) {
				parentObj.Remove(key);
			}
			return value;
		}

		var parentArr = parent as JArray;
		int index;
		if (parentArr != null && int.TryParse(key, out index) && index >= 0 && index < parentArr.Count) {
			var value = parentArr[index];
			parentArr.RemoveAt(index);
			return value;
		}
		return null;
	}
}
