/*
 * Builds a settings panel listing one display row per enemy ID from the enemy factory, plus a
 * slider for the maximum enemies per player per round. Show activates the panel and rebuilds the
 * rows and slider every time, while Hide only deactivates it. Slider moves are written straight to
 * the settings manager and echoed in the label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TwitchEnemySettingsMenu : MonoBehaviour
{
    public TwitchEnemySettingDiplay TwitchEnemyDisplayPrefab;
    public Transform GridContainer;
    public Slider MaxEnemiesPerPlayerSlider;
    public Text MaxEnemiesPerPlayerLabel;

    public void Show()
    {
        gameObject.SetActive(true);
        refreshDisplays();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void refreshDisplays()
    {
        // Clearing first keeps repeated Show calls from stacking duplicate rows.
        TransformUtils.DestroyAllChildren(GridContainer);

        List<string> enemyIDs = Singleton<EnemyFactory>.Instance.GetAllTwitchSpawnIDs();
        for (int i = 0; i < enemyIDs.Count; i++)
        {
            TwitchEnemySettingDiplay display = Instantiate<TwitchEnemySettingDiplay>(TwitchEnemyDisplayPrefab);
            display.Initialize(this, enemyIDs[i]);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            display.transform.SetParent(GridContainer, false);
        }

        int maxEnemies = Singleton<SettingsManager>.Instance.GetMaxTwitchEnemiesPerPlayerPerRound();
        MaxEnemiesPerPlayerLabel.text = maxEnemies.ToString();
        MaxEnemiesPerPlayerSlider.value = maxEnemies;
    }

    public void OnSliderValueChanged()
    {
        // The cast truncates, so a slider value of 3.7 is stored as 3.
        int value = (int)MaxEnemiesPerPlayerSlider.value;
        Singleton<SettingsManager>.Instance.SetMaxTwitchEnemiesPerPlayerPerRound(value);
        MaxEnemiesPerPlayerLabel.text = value.ToString();
    }
}
