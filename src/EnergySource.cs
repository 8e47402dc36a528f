using UnityEngine;

/// <summary>
/// A character's energy for the bow, jetpack and slow-motion aiming. It refills in game time at
/// FillRatePerSecond times the fill rate multiplier, up to the maximum, and pays only what it holds.
/// The maximum starts at 0 and is set by the owner (FirstPersonMover.refreshUpgrades).
/// </summary>
public class EnergySource : MonoBehaviour
{
	public float FillRatePerSecond = 0.5f;

	private int _maxEnergy;

	private float _currentEnergy;

	private float _fillRateMultiplier = 1f;

	private void Update()
	{
		_currentEnergy = Mathf.Min(_maxEnergy, _currentEnergy + FillRatePerSecond * _fillRateMultiplier * Time.deltaTime);
	}

	/// <summary>
	/// Added capacity comes filled: a new character starts full, and a capacity upgrade gives its
	/// extra energy at once. Dispatches MaxEnergyChanged with the new maximum.
	/// </summary>
	public void SetMaxEnergy(int maxEnergy)
	{
		_currentEnergy = Mathf.Clamp(_currentEnergy + maxEnergy - _maxEnergy, 0f, maxEnergy);
		_maxEnergy = maxEnergy;
		Singleton<GlobalEventManager>.Instance.Dispatch<int>("MaxEnergyChanged", maxEnergy);
	}

	public void SetFillRateMultiplier(float multiplier)
	{
		_fillRateMultiplier = multiplier;
	}

	public bool CanConsume(float amount)
	{
		return amount <= _currentEnergy;
	}

	/// <summary>
	/// Takes nothing when the amount is more than what is held.
	/// </summary>
	public void Consume(float amount)
	{
		if (CanConsume(amount))
		{
			_currentEnergy -= amount;
		}
	}

	public void Credit(float amount)
	{
		_currentEnergy = Mathf.Min(_maxEnergy, _currentEnergy + amount);
	}

	public float GetCurrentEnergy()
	{
		return _currentEnergy;
	}

	public int GetMaxEnergy()
	{
		return _maxEnergy;
	}
}
