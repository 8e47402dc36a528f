/*
 * Shows one voting option. Populate fills in the letter, enemy name, portrait and a picked/total
 * label; viewer name tags are then added or removed. Each change updates the label and flags the
 * layout, which Update rebuilds at most once per frame by tweening the tags into a column.
 * Populate must run first because it creates the tag list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class TwitchEnemyVoteDisplay : MonoBehaviour
{
	public Image EnemyPortrait;
	public Text EnemyNameLabel;
	public Text VoteLetterLabel;
	public Text PickedStatsLabel;
	public RectTransform UsernameTargetPosition;
	public Vector2 UsernameSpacing;
	public float MinDistanceToMoveUserrname;
	public ITweenHash UsernameMoveHash;


	private string _voteLetter;
	private int _countInLevel;
	private List<TwitchUsernameDisplay> _usernameDisplays;
	private Vector2 _usernameAnchoredPosition;
	private bool _areUsernamePositionsDirty;


	public void Populate(string voteLetter, EnemyType enemyType, int countInLevel)
	{
		this._voteLetter = voteLetter;
		this._countInLevel = countInLevel;
		this._usernameDisplays = new List<TwitchUsernameDisplay>();

		this.VoteLetterLabel.text = voteLetter;
		Character prefab = Singleton<EnemyFactory>.Instance.GetEnemyPrefab(enemyType);
		if (prefab != null)
		{
			this.EnemyNameLabel.text = prefab.CharacterName;
			this.EnemyPortrait.sprite = prefab.CharacterPortraitSprite;
		}
		else
		{
			Debug.LogError("Couldn't find enemy prefab for type " + enemyType);
		}
		this.refreshPickedStats();
	}

	private void refreshPickedStats()
	{
		// E.g. 2 tags for an enemy appearing 5 times in the level shows 2/5.
		this.PickedStatsLabel.text = this._usernameDisplays.Count + "/" + this._countInLevel;
	}

	public string GetVoteLetter()
	{
		return _voteLetter;
	}

	public void AddUsername(TwitchUsernameDisplay twitchUsernameDisplay)
	{
		this._usernameDisplays.Add(twitchUsernameDisplay);
		// Keeps the tag's world position, so it tweens from where it was.
		twitchUsernameDisplay.transform.SetParent(this.transform, true);

		this.refreshPickedStats();
		this._areUsernamePositionsDirty = true;
	}

	public void UnassignUsername(TwitchUsernameDisplay twitchUsernameDisplay)
	{
		this._usernameDisplays.Remove(twitchUsernameDisplay);
		this.refreshPickedStats();
		this._areUsernamePositionsDirty = true;
	}

	private void Update()
	{
		if (_areUsernamePositionsDirty)
			{
				_areUsernamePositionsDirty = false;
				refreshUsernamePositions();
			}
	}

	private void refreshUsernamePositions()
	{
		var columnPos = this.UsernameTargetPosition.anchoredPosition;
		// Walks back from the newest tag, which lands on the target; e.g. with spacing (0,-30) and
		// three tags, the first one added ends 60 units below it.
		for (var i = this._usernameDisplays.Count - 1; i >= 0; i--)
		{
			var pos = this._usernameDisplays[i].GetComponent<RectTransform>().anchoredPosition;
			// Tags already close to their slot are left where they are.
			if ((pos - columnPos).magnitude > this.MinDistanceToMoveUserrname)
			{
				this._usernameDisplays[i].GetComponent<ITweenMover>().AnchoredPositionTo(columnPos, this.UsernameMoveHash);
			}

			columnPos = columnPos + this.UsernameSpacing;
		}
	}
}
