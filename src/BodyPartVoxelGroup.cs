/*
 * Plain data: voxel positions, a parent-connection flag and child parts.
 */
using System.Collections.Generic;
using PicaVoxel;

public class BodyPartVoxelGroup
{
    public List<PicaVoxelPoint> Positions;
    public bool HasParentConnection;
    public List<MechBodyPart> ChildPartsInGroup;
}
