/*
 * Ping-pongs a 0..1 value over PulseDuration seconds in each direction and writes the matching
 * blend to _GlowAmount on a shared material: 1 gives GlowIntensity1 and 0 gives GlowIntensity2.
 */
using UnityEngine;

[System.Serializable]
public class VoxelMaterialGlowPulse
{
	public Material SharedMaterial;
	public float GlowIntensity1;
	public float GlowIntensity2;
	public float PulseDuration;
	private float _pulseValue;
	private int _pulseDirection = 1;
	
	public void UpdateGlowValue()
	{
		_pulseValue += _pulseDirection * Time.deltaTime / PulseDuration;
		
		if (_pulseValue > 1)
		{
			_pulseDirection = -1;
			_pulseValue = 1;
		}
		else if (_pulseValue < 0)
		{
			_pulseDirection = 1;
			_pulseValue = 0;
		}
		SharedMaterial.SetFloat("_GlowAmount", GlowIntensity1 * _pulseValue + GlowIntensity2 * (1-_pulseValue));
	}

}
