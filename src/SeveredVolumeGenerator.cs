/*
 * Builds loose physics pieces from voxels cut off a volume, using a pooled prefab. Initialize
 * pre-fills the pool in the background; CreateVolumeCopy then takes an instance, keeps its Volume
 * child, sizes and places it like the original, writes only the given voxels into a fresh frame,
 * copies the body-part values, and launches the piece away from the impact.
 */
using System.Collections;
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

public class SeveredVolumeGenerator : Singleton<SeveredVolumeGenerator>
{
	public float SeveredPartVelocity;

	public PooledPrefab SeveredBodyPartPrefab;

	public void Initialize()
	{
		// Generate extra of the body part prefabs for use later
		StartCoroutine(CreateInitialPoolObjects());
	}

	private IEnumerator CreateInitialPoolObjects()
	{
		// The first delay and the 0.1 s spacing spread the MaxCount instantiations over many
		// frames; each object goes straight back to the pool.
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < SeveredBodyPartPrefab.MaxCount; i++)
		{
			Transform newBodyPartTransform = SeveredBodyPartPrefab.InstantiateNewObject(true);
			newBodyPartTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
			SeveredBodyPartPrefab.DestroyObject(newBodyPartTransform.gameObject, true);
			yield return new WaitForSeconds(0.1f);
		}
	}

	public SeveredBodyPart CreateVolumeCopy(Volume original, List<VoxelAtPosition> voxelsToCreate, Vector3 impactDirection, int numTimesCut
		)
	{
		// Get a new instance
		Transform newChunkTransform = SeveredBodyPartPrefab.InstantiateNewObject(false); 

		// Cleanup unwanted volumes
		Volume volumeCopy = null;
		int numChildren = newChunkTransform.childCount;
		for (int i = 0; i < numChildren; i++)
		{
			Transform childVoxel = newChunkTransform.GetChild(i);
			Volume newVolume = childVoxel.GetComponent<Volume>();
			if (newVolume != null)
			{
				volumeCopy = newVolume;
			}
			else
			{
				// Destroy is deferred to the end of the frame, so child indices stay valid while
				// this loop runs.
				Object.Destroy(childVoxel.gameObject);
			}
		}

		// Set it up
		newChunkTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		newChunkTransform.gameObject.name += original.gameObject.name;
		newChunkTransform.GetComponent<GarbageTarget>().State = GarbageState.ReadyToCollect;

		// Copy the chunk size properties
		volumeCopy.VoxelSize = original.VoxelSize;
		volumeCopy.XSize = original.XSize;
		volumeCopy.YSize = original.YSize;
		volumeCopy.ZSize = original.ZSize;
		volumeCopy.Pivot = original.Pivot;
		volumeCopy.Material = original.Material;

		// Copy position/scale
		newChunkTransform.position = original.transform.position;
		// lossyScale carries the whole parent scale chain of the original onto the copy, which
		// sits under the level root instead.
		newChunkTransform.localScale = original.transform.lossyScale;
		newChunkTransform.rotation = original.transform.rotation;

		// Make a frame to put the voxels in
		Frame newFrame = volumeCopy.GetCurrentFrame();
		newFrame.XSize = volumeCopy.XSize;
		newFrame.YSize = volumeCopy.YSize;
		newFrame.ZSize = volumeCopy.ZSize;
		// A fresh array means only the voxels listed in voxelsToCreate carry data from the
		// original; every other entry keeps its default.
		newFrame.Voxels = new Voxel[newFrame.XSize * newFrame.YSize * newFrame.ZSize];
		newFrame.transform.localPosition = original.GetCurrentFrame().transform.localPosition;
		volumeCopy.CreateChunks();

		// Copy the voxels to the new frame
		for (int i = 0; i < voxelsToCreate.Count; i++)
		{
			newFrame.SetVoxelAtArrayPosition(voxelsToCreate[i].ArrayPosition, voxelsToCreate[i].Voxel);
		}

		// Copy other body part properties
		MechBodyPart newBodyPart = volumeCopy.GetComponent<MechBodyPart>();
		MechBodyPart originalBodyPart = original.GetComponent<MechBodyPart>();
		if (newBodyPart != null &&
			originalBodyPart != null)
		{
			newBodyPart.CopyValuesFromOldBodyPart(originalBodyPart);
		}

		// Apply forces
		Rigidbody newRigidbody = newChunkTransform.GetComponent<Rigidbody>();
		newRigidbody.isKinematic = false;
		// Launch velocity is impactDirection times SeveredPartVelocity plus 7 upward; a horizontal
		// unit direction with SeveredPartVelocity 5 gives a speed of about 8.6.
		newRigidbody.velocity = (impactDirection * SeveredPartVelocity) + new Vector3(0,7,0);

		newChunkTransform.GetComponent<PlaySoundOnHitGround>().SetClip(Singleton<AudioLibrary>.Instance.BodyPartsHitGround);

		return newChunkTransform.GetComponent<SeveredBodyPart>();
	}
}
