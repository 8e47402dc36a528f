using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keyed save store: one JSON file per key under Application.persistentDataPath. A save keeps the
/// previous file as the key's backup; a file that cannot be read is loaded from its backup, and
/// with no readable backup the key starts fresh and its name is listed for the save-reset dialog.
/// Needs no Awake, so other managers may use it from their own Awake or Start.
/// </summary>
public class DataRepository : Singleton<DataRepository>
{
	private readonly List<string> _corruptWithNoRecovery = new List<string>();

	/// <summary>
	/// False when the key was never saved, or when neither its file nor its backup can be read.
	/// </summary>
	public bool TryLoad<T>(string key, out T value)
	{
		string file = getFilePath(key);
		string backup = getBackupPath(key);
		if (!File.Exists(file) && !File.Exists(backup))
		{
			value = default(T);
			return false;
		}
		if (tryRead(file, out value))
		{
			return true;
		}
		if (tryRead(backup, out value))
		{
			Debug.LogWarning("Save data '" + key + "' could not be read; loaded its backup.");
			File.Copy(backup, file, true);
			return true;
		}
		Debug.LogError("Save data '" + key + "' and its backup could not be read; it starts fresh.");
		// Set aside so the next save does not keep the unreadable file as the backup.
		if (File.Exists(file))
		{
			File.Move(file, file + ".corrupt", true);
		}
		if (!_corruptWithNoRecovery.Contains(key))
		{
			_corruptWithNoRecovery.Add(key);
		}
		return false;
	}

	public void Save<T>(T value, string key)
	{
		string file = getFilePath(key);
		string temp = file + ".tmp";
		File.WriteAllText(temp, JsonConvert.SerializeObject(value, Formatting.Indented));
		if (File.Exists(file))
		{
			File.Replace(temp, file, getBackupPath(key));
		}
		else
		{
			File.Move(temp, file);
		}
	}

	/// <summary>
	/// The keys that were unreadable with no readable backup since this scene loaded.
	/// </summary>
	public List<string> GetLoadedDataCorruptWithNoRecovery()
	{
		return _corruptWithNoRecovery;
	}

	private static bool tryRead<T>(string path, out T value)
	{
		value = default(T);
		if (!File.Exists(path))
		{
			return false;
		}
		try
		{
			value = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
		}
		catch (Exception e) when (e is JsonException || e is IOException)
		{
			return false;
		}
		return value != null;
	}

	private static string getFilePath(string key)
	{
		return Path.Combine(Application.persistentDataPath, key + ".json");
	}

	private static string getBackupPath(string key)
	{
		return getFilePath(key) + ".bak";
	}
}
