using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The energy bar: the player's current and maximum energy, a short-lived error label (such as
/// when an action needs more energy than is left) and a mark while the jetpack is on.
/// </summary>
public class EnergyUI : MonoBehaviour
{
	public Slider EnergyBar;
	public Text ErrorLabel;
	public GameObject JetpackActiveIndicator;
	public float ErrorLabelDisplayTime = 2f;

	private float _errorLabelHideTime;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetErrorLabelVisible(string text)
	{
		ErrorLabel.text = text;
		ErrorLabel.gameObject.SetActive(true);
		_errorLabelHideTime = Time.time + ErrorLabelDisplayTime;
	}

	/// <summary>
	/// Listens only while shown; the label and jetpack mark start off each time.
	/// </summary>
	private void OnEnable()
	{
		ErrorLabel.gameObject.SetActive(false);
		JetpackActiveIndicator.SetActive(false);
		Singleton<GlobalEventManager>.Instance.AddEventListener<float>("InsufficientEnergyAttempt", onInsufficientEnergyAttempt);
		Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerJetpackEngaged", onJetpackEngaged);
		Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerJetpackDisengaged", onJetpackDisengaged);
	}

	private void OnDisable()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<float>("InsufficientEnergyAttempt", onInsufficientEnergyAttempt);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerJetpackEngaged", onJetpackEngaged);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerJetpackDisengaged", onJetpackDisengaged);
	}

	/// <summary>
	/// The bar follows whoever is the player now (a new clone takes over with its own energy); with
	/// no player or no energy source it stays as it was.
	/// </summary>
	private void Update()
	{
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		EnergySource energySource = player != null ? player.GetEnergySource() : null;
		if (energySource != null)
		{
			EnergyBar.maxValue = energySource.GetMaxEnergy();
			EnergyBar.value = energySource.GetCurrentEnergy();
		}

		if (ErrorLabel.gameObject.activeSelf && Time.time >= _errorLabelHideTime)
		{
			ErrorLabel.gameObject.SetActive(false);
		}
	}

	private void onInsufficientEnergyAttempt(float energyNeeded)
	{
		SetErrorLabelVisible("Not enough energy: " + Mathf.CeilToInt(energyNeeded) + " needed");
	}

	private void onJetpackEngaged()
	{
		JetpackActiveIndicator.SetActive(true);
	}

	private void onJetpackDisengaged()
	{
		JetpackActiveIndicator.SetActive(false);
	}
}
