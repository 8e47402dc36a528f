using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the number of spare clones in the current game data and has the clone room spawn, drop
/// or activate them. CloneCreated and CloneDestroyed tell the clone icons to refresh.
/// </summary>
public class CloneManager : Singleton<CloneManager>
{
	public CloneArea CloneArea;

	/// <summary>
	/// No game data is current on the title screen, so there are no clones there.
	/// </summary>
	public int GetNumClones()
	{
		if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.None)
		{
			return 0;
		}
		return Singleton<GameDataManager>.Instance.GetNumClones();
	}

	/// <summary>
	/// The count is raised first, because the clone room places the new clone in the last slot.
	/// </summary>
	public void CreateClone(bool initiatedByPlayer)
	{
		Singleton<GameDataManager>.Instance.IncreaseNumClones(1);
		CloneArea.CreateNewClone(initiatedByPlayer);
		Singleton<GlobalEventManager>.Instance.Dispatch("CloneCreated");
	}

	/// <summary>
	/// The clone is taken from the count only when it takes over, so the round is not lost while
	/// the player waits for it.
	/// </summary>
	public void ActivateNextCloneAfterWait(float waitSeconds)
	{
		StartCoroutine(activateNextCloneAfterWait(waitSeconds));
	}

	private IEnumerator activateNextCloneAfterWait(float waitSeconds)
	{
		yield return new WaitForSeconds(waitSeconds);
		Singleton<GameDataManager>.Instance.IncreaseNumClones(-1);
		CloneArea.ActivateNextClone();
		Singleton<GlobalEventManager>.Instance.Dispatch("CloneDestroyed");
	}

	public void OnPlayerKilledClone()
	{
		Singleton<GameDataManager>.Instance.IncreaseNumClones(-1);
		CloneArea.onPlayerKilledClone();
		Singleton<GlobalEventManager>.Instance.Dispatch("CloneDestroyed");
	}

	/// <summary>
	/// Also drops a pending activation, which would find no clone after the reset.
	/// </summary>
	public void ResetData()
	{
		StopAllCoroutines();
		Singleton<GameDataManager>.Instance.SetNumClones(0);
	}
}
