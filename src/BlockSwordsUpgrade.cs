using System;

/// <summary>
/// BlockAreaScale multiplies the width of the sword's block area.
/// </summary>
[Serializable]
public class BlockSwordsUpgrade : UpgradeDescription
{
	public float BlockAreaScale;
}
