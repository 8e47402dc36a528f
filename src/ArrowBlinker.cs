/*
 * Cycles a glow pattern along a list of ground arrows at a fixed interval.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowBlinker : MonoBehaviour {
	public int NumNotActiveBetweenActives;
	public float TimeToGlowChange;
	public List<GroundArrow> Arrows;
	
	int _glowOffset;
	float _timeToChangeGlow;

	void Update () {
		
		// _timeToChangeGlow starts at zero, so the first step runs on the first frame where
		// Time.time is above zero.
		if (Time.time > _timeToChangeGlow) {	
			_timeToChangeGlow = Time.time + TimeToGlowChange;
			for (int i = 0; i < Arrows.Count; i ++) {
				if ( Arrows[i] != null ) {
					// With NumNotActiveBetweenActives 3, step 0 lights arrows 0 and 3 and the next
					// step lights arrows 2 and 5, so the pattern moves back one index each step.
					Arrows [i].SetActiveMaterial ((i + _glowOffset) % NumNotActiveBetweenActives == 0);
				}
			}
			_glowOffset ++;
		}
	}
}
