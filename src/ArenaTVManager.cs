/*
 * Tracks registered screens and gives each one the material for its channel. Main-channel screens
 * show a swappable material, and commentator screens always show CommentatorsMaterial.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaTVManager : Singleton<ArenaTVManager> {	
	public Material CommentatorsMaterial;
	List<ArenaTV> _arenaTVs;
	Material _mainChannelMaterial;

	public override void Awake () {
		base.Awake ();
		_arenaTVs = new List<ArenaTV>();
		// The main channel starts on the commentators material, and ClearMainChannelMaterial
		// returns it there.
		_mainChannelMaterial = CommentatorsMaterial;
	}

	public void AddManagedTV( ArenaTV arenaTV ) {
		_arenaTVs.Add( arenaTV );
		refreshTexture( arenaTV );
	}

	public void RemoveManagedTV( ArenaTV arenaTV ) {
		_arenaTVs.Remove( arenaTV );
	}

	public void ClearMainChannelMaterial() {
		SetMainChannelMaterial( CommentatorsMaterial );
	}

	public void SetMainChannelMaterial( Material material ) {
		_mainChannelMaterial = material;
		// Every registered screen is refreshed now, and TVs that register later pick up the
		// current material in AddManagedTV.
		for ( int i = 0 ; i < _arenaTVs.Count; i ++ ) {
			refreshTexture( _arenaTVs[i] );
		}
	}

	private void refreshTexture( ArenaTV arenaTV ) {
		if ( arenaTV.Channel == ArenaTVChannel.Main ) {
			arenaTV.SetRenderMaterial( _mainChannelMaterial );
		}
		else if ( arenaTV.Channel == ArenaTVChannel.Commentators ) {
			arenaTV.SetRenderMaterial( CommentatorsMaterial );
		}
	}

}
