using UnityEngine;

/// <summary>
/// A character model's jetpack flames: they play while the jetpack is engaged.
/// </summary>
public class JetpackVFX : MonoBehaviour
{
	public ParticleSystem[] FlameParticleSystems;

	public void SetVFXActive(bool active)
	{
		for (int i = 0; i < FlameParticleSystems.Length; i++)
		{
			if (active)
			{
				FlameParticleSystems[i].Play();
			}
			else
			{
				FlameParticleSystems[i].Stop();
			}
		}
	}
}
