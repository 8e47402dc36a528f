/*
 * Changes the arena's directional light, either at once or through a tween driven by the given
 * hash.
 */
using UnityEngine;

public class ArenaLightManager : Singleton<ArenaLightManager> {
	public ITweenMover DirectionalLightTweener;
    public Light DirectionalLight;
    public void SetShadowStrengthTo (float shadowStrength) {
        // Shadow strength is set directly on the light here, while the tween methods act through
        // DirectionalLightTweener, a separate reference.
        DirectionalLight.shadowStrength = shadowStrength;
    }

	public void TweenArenaLightIntensityTo( float value, ITweenHash tweenHash ) {
		DirectionalLightTweener.LightIntensityTo( value, tweenHash );
	}

	public void TweenArenaShadowStrengthTo( float value, ITweenHash tweenHash ) {
		DirectionalLightTweener.LightShadowStrengthTo( value, tweenHash );
	}

}
