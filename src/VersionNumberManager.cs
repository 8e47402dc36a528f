using System.Collections;
using UnityEngine;

/// <summary>
/// The game's version ("major.minor.patch") and the latest released version, read from the web
/// site. RemoteVersionLoaded is sent when the read ends, whether or not it worked.
/// </summary>
public class VersionNumberManager : Singleton<VersionNumberManager>
{
	private const string LocalVersion = "0.5.0";
	private const string RemoteVersionUrl = "http://game.example/version.txt";

	private string _remoteVersion = string.Empty;

	public string GetVersionString()
	{
		return LocalVersion;
	}

	/// <summary>
	/// Empty until a read has worked.
	/// </summary>
	public string GetRemoteVersion()
	{
		return _remoteVersion;
	}

	public bool HasNewerMajorVersion()
	{
		return getRemotePart(0) > getLocalPart(0);
	}

	/// <summary>
	/// Only a newer minor number within the same major version counts.
	/// </summary>
	public bool HasNewerMinorVersion()
	{
		return getRemotePart(0) == getLocalPart(0) && getRemotePart(1) > getLocalPart(1);
	}

	public void LoadRemoteVersion()
	{
		StartCoroutine(loadRemoteVersion());
	}

	private IEnumerator loadRemoteVersion()
	{
		WWW request = new WWW(RemoteVersionUrl);
		yield return request;

		if (string.IsNullOrEmpty(request.error))
		{
			_remoteVersion = request.text.Trim();
		}
		else
		{
			Debug.LogWarning("Could not load the remote version: " + request.error);
		}
		Singleton<GlobalEventManager>.Instance.Dispatch("RemoteVersionLoaded");
	}

	private int getLocalPart(int index)
	{
		return getPart(LocalVersion, index);
	}

	/// <summary>
	/// -1 while no remote version is known, so nothing counts as newer.
	/// </summary>
	private int getRemotePart(int index)
	{
		if (string.IsNullOrEmpty(_remoteVersion))
		{
			return -1;
		}
		return getPart(_remoteVersion, index);
	}

	/// <summary>
	/// A missing or unreadable part reads as 0; "1.2" has minor part 2 and patch part 0.
	/// </summary>
	private static int getPart(string version, int index)
	{
		string[] parts = version.Split('.');
		int value;
		if (index < parts.Length && int.TryParse(parts[index], out value))
		{
			return value;
		}
		return 0;
	}
}
