/*
 * Empty singleton component; its only behavior comes from the Singleton base.
 */
using UnityEngine;
using PicaVoxel;

public class WorldRoot : Singleton<WorldRoot>
{
}
