/*
 * Turns on every non-null object in the Objects array when the component starts.
 */
using UnityEngine;

public class ActivateGameObjectsOnStart : MonoBehaviour {

	public GameObject[] Objects;	
	
	void Start () {
		for ( int i = 0; i < Objects.Length ; i ++ ) {
			if ( Objects[i] != null ) {
				Objects[i].SetActive( true );
			}
		}
	}	
}
