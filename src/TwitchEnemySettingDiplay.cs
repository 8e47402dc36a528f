/*
 * Binds one slider row to the per-round cap for a single enemy type that Twitch viewers can spawn.
 * Initialize loads the stored cap into the slider and its label, and OnSliderValueChanged writes
 * the slider value back to settings.
 */
using UnityEngine;
using UnityEngine.UI;


public class TwitchEnemySettingDiplay : MonoBehaviour
{

	public Slider MaxEnemiesSlider;
	public Text EnemyLabel;
	public Text MaxCountLabel;
	private TwitchEnemySettingsMenu _ownerMenu;
	private string _enemySpawnID;

	public void Initialize(TwitchEnemySettingsMenu ownerMenu, string enemySpawnID)
	{
		this._ownerMenu = ownerMenu;

		// Lowercased for the settings key; the label keeps the given casing.
		this._enemySpawnID = enemySpawnID.ToLower();
		this.EnemyLabel.text = enemySpawnID;

		var count = Singleton<SettingsManager>.Instance.GetMaxNumTwitchEnemiesPerRound(this._enemySpawnID);

		this.MaxCountLabel.text = count.ToString();
		this.MaxEnemiesSlider.value = count;
	}

	public void OnSliderValueChanged()
	{
		// Truncates the slider value, e.g. 3.7 becomes 3.
		var count = (int) this.MaxEnemiesSlider.value;
		Singleton<SettingsManager>.Instance.SetMaxNumTwitchEnemiesPerRound(this._enemySpawnID, count);
		this.MaxCountLabel.text = count.ToString();
	}

}
