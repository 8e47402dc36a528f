/*
 * Color entry that can be set in the inspector; ColorValue defaults to white.
 */
using System;
using UnityEngine;

[Serializable]
public class HumanFavouriteColor
{
	public string ColorName;

	public Color ColorValue = Color.white;
}
