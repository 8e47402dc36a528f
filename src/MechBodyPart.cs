/*
 * Holds one piece of a voxel mech body, linked to a parent piece and to child pieces through voxel
 * connection lists, and handles damage to it from slashes, stabs and cracks. Each attack marks hit
 * voxels with Value 1 in the hit colour, queues them for deactivation after a delay, and passes
 * the hit voxels or the pieces into DisconnectSegmentsAfterCut. That method sorts the voxels into
 * islands, splits unattached islands into new severed volumes, and reparents child parts whose
 * connection voxels are gone. Then it reports every detached part to the owning Character.
 * Children register with their parent in Awake, so the child lists are complete by Start, when
 * seam debugging reads them.
 */
using UnityEngine;
using PicaVoxel;
using System.Collections.Generic;
using System;

public class MechBodyPart : MonoBehaviour 
{
	/// <summary>
	/// Copied onto the GarbageTarget of severed chunks so they can be sorted by body part type.
	/// </summary>
	public MechBodyPartType PartType;

	public bool CanBeDamaged = true;
	public bool CanBeDamagedByEnvironment = true;
	/// <summary>
	/// Voxels waiting to be set inactive, keyed by GetDictionaryKey so the same voxel is never
	/// queued twice.
	/// </summary>
	Dictionary<int, PicaVoxelPoint> _voxelsToDestroy;
	/// <summary>
	/// Game time at which the queued voxels are deactivated; -1 means nothing is pending.
	/// </summary>
	float _timeToDestroyVoxels = -1;

	Volume _volume;

	public bool OnlyConnectTopYToParent = false;
	public Volume ConnectedParentOverride = null;

	/// <summary>
	/// Holds the voxel indices on both sides of the seam to the parent; its ParentBodyPart is null
	/// for a root part or a severed root.
	/// </summary>
	public BodyPartConnection ParentConnection;
	/// <summary>
	/// Stays null until the first child registers, so every reader checks for null first.
	/// </summary>
	List<BodyPartConnection> _childConnections;

	/// <summary>
	/// Incremented by cuts and cracks but not by stabs, and copied into severed copies and detached
	/// parts.
	/// </summary>
	int _numTimesCut = 0;

	/// <summary>
	/// Stays -1 until the part is damaged; then passed on to severed copies and detached children
	/// so they share the attack ID.
	/// </summary>
	int _lastDamagedByAttackID = -1;

	/// <summary>
	/// Registers this part in its parent's child list. A parent's Awake may run after its child's,
	/// so the parent creates its list lazily in OnChildPartStarted instead of here.
	/// </summary>
	void Awake()
	{
		_voxelsToDestroy = new Dictionary<int, PicaVoxelPoint>();
		_volume = GetComponent<Volume>();

		if (ParentConnection.ParentBodyPart != null)
		{
			ParentConnection.ParentBodyPart.OnChildPartStarted(ParentConnection);
		}
	}

	public void OnChildPartStarted(BodyPartConnection childConnection)
	{
		if (_childConnections == null)
			_childConnections = new List<BodyPartConnection>();

		_childConnections.Add(childConnection);
	}

	/// <summary>
	/// Runs after every Awake has registered children. With seam debugging on, it paints
	/// parent-side connection voxels red and this part's own seam voxels green, then forces a chunk
	/// rebuild.
	/// </summary>
	void Start () 
	{
		if (Singleton<DebugManager>.Instance != null && Singleton<DebugManager>.Instance.ShowBodyPartSeams)
		{
			Frame frame = GetComponent<Volume>().GetCurrentFrame();

			if (_childConnections != null)
			{
				for (int i = 0; i < _childConnections.Count; i++)
				{
					for (int j = 0; j < _childConnections[i].PositionsInParent.Count; j++)
					{
						int pos = _childConnections[i].PositionsInParent[j];
						frame.Voxels[pos] = new Voxel
						{
							State = VoxelState.Active,
							Color = Color.red
						};
					}
				}
			}

			if (ParentConnection.ParentBodyPart != null)
			{
				for (int i = 0; i < ParentConnection.PositionsInChild.Count; i++)
				{
					frame.Voxels[ParentConnection.PositionsInChild[i]] = new Voxel
					{
						State = VoxelState.Active,
						Color = Color.green
					};
				}
			}

			frame.UpdateAllChunksNextFrame();
		}
	}

	public void SetNumTimesCut(int value)
	{
		_numTimesCut = value;
	}

	public int GetNumTimesCut()
	{
		return _numTimesCut;
	}

	public bool HasDestroyedVoxel(PicaVoxelPoint picaVoxelPoint)
	{
		// A voxel counts as destroyed as soon as it is queued, even though it stays visible until
		// Update deactivates it.
		int key = GetDictionaryKey(picaVoxelPoint);
		return _voxelsToDestroy.ContainsKey(key);
	}

	/// <summary>
	/// Queues a voxel; queuing the same point again just overwrites its entry. Every call pushes
	/// the deadline back, so the whole batch waits VoxelCutDuration after the most recent hit.
	/// </summary>
	public void DestroyVoxelAfterWait(PicaVoxelPoint picaVoxelPoint)
	{
		int key = GetDictionaryKey(picaVoxelPoint);
		_voxelsToDestroy[key] = picaVoxelPoint;

		_timeToDestroyVoxels = Time.time + Singleton<AttackManager>.Instance.VoxelCutDuration;
	}

	int GetDictionaryKey(PicaVoxelPoint picaVoxelPoint)
	{
		// Packs the coordinates into one int, e.g. (2, 3, 4) gives 2003004. Points get distinct
		// keys only while Y and Z stay within 0 to 999.
		return picaVoxelPoint.X * 1000000 + picaVoxelPoint.Y * 1000 + picaVoxelPoint.Z;
	}

	void Update () 
	{
		// Deactivates the whole batch at once when the deadline passes, marks each affected chunk
		// dirty so its mesh rebuilds, then resets the queue and the timer.
		if (_voxelsToDestroy.Count > 0 && Time.time > _timeToDestroyVoxels)
		{
			Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();

			foreach (PicaVoxelPoint picaVoxelPoint in _voxelsToDestroy.Values)
			{
				currentFrame.SetVoxelStateAtArrayPosition(picaVoxelPoint, VoxelState.Inactive);
				currentFrame.SetChunkAtVoxelPositionDirty(picaVoxelPoint.X, picaVoxelPoint.Y, picaVoxelPoint.Z);
			}

			_timeToDestroyVoxels = -1;
			_voxelsToDestroy.Clear();
		}
	}

	/// <summary>
	/// Finds the voxel islands left around the cut points and hands them to the group overload.
	/// </summary>
	public void DisconnectSegmentsAfterCut(List<PicaVoxelPoint> pointsCut, int attackID, Vector3 impactDirection, bool knockbackOnImpact = true, Character damageOrigin = null)
	{
		Frame frame = GetComponent<Volume>().GetCurrentFrame();

		VoxelIslandDetector islands = new VoxelIslandDetector();
		islands.Setup(frame);
		islands.PopulateConnectedGroupsAround(pointsCut, -1);
		List<List<PicaVoxelPoint>> connectedVoxelGroups = islands.GetConnectedGroups();

		DisconnectSegmentsAfterCut(connectedVoxelGroups, attackID, impactDirection, knockbackOnImpact, damageOrigin);
	}

	/// <summary>
	/// Decides which voxel islands stay part of this body part, which become free severed chunks,
	/// and which child parts go with them. It records the attack, raises BodyPartDamaged before any
	/// splitting, and finally reports all detached parts to a living owner.
	/// </summary>
	public void DisconnectSegmentsAfterCut(List<List<PicaVoxelPoint>> connectedVoxelGroups, int attackID, Vector3 impactDirection, bool knockbackOnImpact = true, Character damageOrigin = null)
	{
		// Collects every body part detached by this hit, for the owner's OnBodyPartsDamaged call.
		List<MechBodyPart> allBodyParts = new List<MechBodyPart>();

		Frame frame = GetComponent<Volume>().GetCurrentFrame();

		_lastDamagedByAttackID = attackID;

		if (BodyPartDamaged != null)
		{
			BodyPartDamaged(attackID, impactDirection, damageOrigin);
		}

		List<BodyPartVoxelGroup> bodyPartVoxelGroups = new List<BodyPartVoxelGroup>();

		// Tags each island with whether it still touches the parent seam and which unsevered
		// children have parent-side connection voxels inside it.
		for (int i = 0; i < connectedVoxelGroups.Count; i++)
		{
			BodyPartVoxelGroup bodyPartVoxelGroup = new BodyPartVoxelGroup();
			bodyPartVoxelGroup.Positions = connectedVoxelGroups[i];
			bodyPartVoxelGroup.HasParentConnection = ParentConnection.AreChildPositionsConnectedToParent(bodyPartVoxelGroup.Positions);
			bodyPartVoxelGroup.ChildPartsInGroup = new List<MechBodyPart>();

			if (_childConnections != null)
			{
				for (int j = 0; j < _childConnections.Count; j++)
				{
					if (!_childConnections[j].HasBeenSevered() && _childConnections[j].ParentPositionsContainAnyPoint(bodyPartVoxelGroup.Positions, frame))
					{
						bodyPartVoxelGroup.ChildPartsInGroup.Add(_childConnections[j].ChildBodyPart);
					}
				}
			}

			bodyPartVoxelGroups.Add(bodyPartVoxelGroup);
		}

		// Removes a child from an unattached island when a parent-attached island also holds it,
		// so a child that straddles both islands stays with the attached side.
		for (int i = 0; i < bodyPartVoxelGroups.Count; i++)
		{
			if (!bodyPartVoxelGroups[i].HasParentConnection && bodyPartVoxelGroups[i].ChildPartsInGroup.Count > 0)
			{
				List<MechBodyPart> multipleDirectIslandChildren = new List<MechBodyPart>();

				for (int j = 0; j < bodyPartVoxelGroups[i].ChildPartsInGroup.Count; j++)
				{
					MechBodyPart childPart = bodyPartVoxelGroups[i].ChildPartsInGroup[j];

					for (int k = 0; k < bodyPartVoxelGroups.Count; k++)
					{
						if (i != k && bodyPartVoxelGroups[k].HasParentConnection && bodyPartVoxelGroups[k].ChildPartsInGroup.Contains(childPart))
						{
							multipleDirectIslandChildren.Add(childPart);
							break;
						}
					}
				}

				for (int j = 0; j < multipleDirectIslandChildren.Count; j++)
				{
					bodyPartVoxelGroups[i].ChildPartsInGroup.Remove(multipleDirectIslandChildren[j]);
				}
			}
		}

		// Find groups that have no parent connection
		for (int i = 0; i < bodyPartVoxelGroups.Count; i++)
		{
			BodyPartVoxelGroup currentGroup = bodyPartVoxelGroups[i];

			if (!currentGroup.HasParentConnection)
			{
				// If we are still attached to our parent, split this group off
				if (ParentConnection.ParentBodyPart != null && ParentConnection.ParentBodyPart.HasConnectionToChildBodyPart(this))
				{
					// While the parent still reaches this part, every island cut off from the seam
					// is split off as free debris.
					CreateFreeChunkFromGroup(currentGroup, allBodyParts, impactDirection);
				}
				// If we have no child body parts, let's make sure we're a part of a meaningful Island
				else if (currentGroup.ChildPartsInGroup.Count == 0)
				{
					// Is this the only island? Don't separate it.
					bool otherIslandsIncludeParentOrChildParts = false;
					for (int j = 0; j < bodyPartVoxelGroups.Count; j++)
					{
						if (bodyPartVoxelGroups[j] != currentGroup)
						{
							if (bodyPartVoxelGroups[j].HasParentConnection || bodyPartVoxelGroups[j].ChildPartsInGroup.Count > 0)
							{
								otherIslandsIncludeParentOrChildParts = true;
							}
						}
					}

					// With no parent link, the first childless island (i == 0) stays as this part
					// unless another island is anchored or holds children. For example, with three
					// childless unattached islands, island 0 stays and islands 1 and 2 split off.
					if (otherIslandsIncludeParentOrChildParts || i > 0)
					{
						CreateFreeChunkFromGroup(currentGroup, allBodyParts, impactDirection);
					}
				}
				else
				{
					// Does this island have body part children but another island hooks us to the parent?
					for (int j = 0; j < bodyPartVoxelGroups.Count; j++)
					{
						if (bodyPartVoxelGroups[j] != currentGroup && bodyPartVoxelGroups[j].HasParentConnection)
						{
							CreateFreeChunkFromGroup(currentGroup, allBodyParts, impactDirection);
							break;
						}
					}

					// Do not split anything off for body part children if there is still at least one other group connected to the parent that does not have body part children
					bool hasAdditionalIslandWithNoBodyPartChildren = false;
					for (int j = 0; j < bodyPartVoxelGroups.Count; j++)
					{
						if (bodyPartVoxelGroups[j] != currentGroup && bodyPartVoxelGroups[j].ChildPartsInGroup.Count == 0)
						{
							hasAdditionalIslandWithNoBodyPartChildren = true;
						}
					}

					if (hasAdditionalIslandWithNoBodyPartChildren)
					{
						continue;
					}

					for (int j = 0; j < bodyPartVoxelGroups.Count; j++)
					{
						// One larger island that has children is enough to split the group off, once.
						if (bodyPartVoxelGroups[j] != currentGroup && bodyPartVoxelGroups[j].ChildPartsInGroup.Count > 0 && currentGroup.Positions.Count < bodyPartVoxelGroups[j].Positions.Count)
						{
							CreateFreeChunkFromGroup(currentGroup, allBodyParts, impactDirection);
							break;
						}
					}
				}

			}
		}

		if (_childConnections != null)
		{
			for (int i = 0; i < _childConnections.Count; i++)
			{
				// A child whose parent-side seam voxels are all inactive or hit loses its
				// attachment, even when no island was split off.
				if (!_childConnections[i].HasBeenSevered() && _childConnections[i].AreAllConnenctionPointsInParentDestroyed(frame))
				{
					// Creates a physics-driven holder under the level root at this part's
					// position, ready for garbage collection and sorted by the child's part type,
					// to carry the severed child and its descendants.
					GameObject newParent = new GameObject();
					newParent.name = "SeveredBodyPartChildConnections";
					newParent.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
					newParent.AddComponent<Rigidbody>();

					GarbageTarget garbageTarget = newParent.AddComponent<GarbageTarget>();
					garbageTarget.State = GarbageState.ReadyToCollect;
					garbageTarget.SortingBodyPartType = _childConnections[i].ChildBodyPart.PartType;

					newParent.transform.position = transform.position;

					// Marked severed before detaching, so HasConnectionToChildBodyPart and later
					// hits no longer treat this child as attached.
					_childConnections[i].MarkSevered();

					Transform newParentTransform = newParent.transform;

					List<MechBodyPart> detachList = new List<MechBodyPart>();
					detachList.Add(_childConnections[i].ChildBodyPart);

					List<MechBodyPart> childrenOfDetachedBodyParts = DetachChildBodyParts(newParentTransform, detachList);

					for (int k = 0; k < childrenOfDetachedBodyParts.Count; k++)
					{
						childrenOfDetachedBodyParts[k]._lastDamagedByAttackID = _lastDamagedByAttackID;
					}

					allBodyParts.Add(_childConnections[i].ChildBodyPart);
					allBodyParts.AddRange(childrenOfDetachedBodyParts);
				}
			}
		}

		Character parentCharacter = transform.GetComponentInParent<Character>();

		// Dead characters are not notified, although the parts have already been detached.
		if (parentCharacter != null && parentCharacter.IsAlive())
		{
			parentCharacter.OnBodyPartsDamaged(this, allBodyParts, impactDirection, attackID, knockbackOnImpact, damageOrigin);
		}
	}

	/// <summary>
	/// Moves one island into a new severed volume. It copies the island's voxels, deactivates them
	/// here at once rather than through the delayed queue, and moves the island's child parts and
	/// their descendants under the copy. The given list gains every moved part.
	/// </summary>
	public void CreateFreeChunkFromGroup(BodyPartVoxelGroup currentGroup, List<MechBodyPart> addMatchesToBodyPartList, Vector3 impactDirection)
	{
		addMatchesToBodyPartList.AddRange(currentGroup.ChildPartsInGroup);

		List<VoxelAtPosition> voxelsToCopy = new List<VoxelAtPosition>();

		Volume parentVolume = GetComponent<Volume>();
		Frame parentFrame = parentVolume.GetCurrentFrame();
		
		List<PicaVoxelPoint> positions = currentGroup.Positions;
		for (int j = 0; j < positions.Count; j++)
		{
			Voxel? voxel = parentFrame.GetVoxelAtArrayPosition(positions[j]);
			Voxel voxelCopy = new Voxel
			{
				Color = voxel.Value.Color,
				State = voxel.Value.State,
				Value = voxel.Value.Value,
			};

			voxelsToCopy.Add(new VoxelAtPosition
			{
				ArrayPosition = positions[j],
				Voxel = voxelCopy
			});

			parentFrame.SetVoxelStateAtArrayPosition(positions[j], VoxelState.Inactive);
		}

		// The cut count goes to the generator so the copy starts from the same number of cuts.
		SeveredBodyPart newSeveredBodyPart = Singleton<SeveredVolumeGenerator>.Instance.CreateVolumeCopy(parentVolume, voxelsToCopy, impactDirection, _numTimesCut);
		newSeveredBodyPart.GetComponent<GarbageTarget>().SortingBodyPartType = PartType;

		// The copy's root part starts with no parent and an empty child list, so it takes no
		// connections from this part.
		newSeveredBodyPart.RootBodyPart.ParentConnection.ParentBodyPart = null;
		newSeveredBodyPart.RootBodyPart._childConnections = new List<BodyPartConnection>();
		newSeveredBodyPart.RootBodyPart._lastDamagedByAttackID = _lastDamagedByAttackID;

		if (currentGroup.ChildPartsInGroup.Count > 0)
		{
			for (int j = 0; j < currentGroup.ChildPartsInGroup.Count; j++)
			{
				// Moves each child's connection object itself from this part's list to the new
				// root, so the child's ParentConnection now points at the copy.
				BodyPartConnection connection = currentGroup.ChildPartsInGroup[j].ParentConnection;
				connection.ParentBodyPart = newSeveredBodyPart.RootBodyPart;
				_childConnections.Remove(connection);
				newSeveredBodyPart.RootBodyPart._childConnections.Add(connection);

				currentGroup.ChildPartsInGroup[j]._lastDamagedByAttackID = _lastDamagedByAttackID;
			}
			
			List<MechBodyPart> childrenOfDetachedBodyParts = DetachChildBodyParts(newSeveredBodyPart.transform, currentGroup.ChildPartsInGroup);
			addMatchesToBodyPartList.AddRange(childrenOfDetachedBodyParts);
		}
	}

	/// <summary>
	/// Gathers all descendants of the given parts through their child connections, then moves
	/// matching transforms found under this part's siblings beneath newParent. It returns the
	/// descendants, not including the parts passed in.
	/// </summary>
	public List<MechBodyPart> DetachChildBodyParts(Transform newParent, List<MechBodyPart> childPartsToDetach)
	{
		List<MechBodyPart> childrenOfDetachedParts = new List<MechBodyPart>();

		for (int i = 0; i < childPartsToDetach.Count; i++)
		{
			childPartsToDetach[i].addChildrenRecursivelyToList(childrenOfDetachedParts);
		}

		// Detached parts are looked for only among the other children of this part's transform
		// parent and below them; this part's own subtree is skipped.
		for (int i = 0; i < transform.parent.childCount; i++)
		{
			Transform otherChild = transform.parent.GetChild(i);
			if (otherChild != transform)
			{
				moveMatchingChildBodyParts(otherChild, newParent, childPartsToDetach, childrenOfDetachedParts);
			}
		}

		return childrenOfDetachedParts;
	}

	/// <summary>
	/// Depth-first through child connections, including severed ones, since it does not check
	/// HasBeenSevered.
	/// </summary>
	private void addChildrenRecursivelyToList(List<MechBodyPart> childList)
	{
		if (_childConnections != null)
		{
			for (int i = 0; i < _childConnections.Count; i++)
			{
				childList.Add(_childConnections[i].ChildBodyPart);
				_childConnections[i].ChildBodyPart.addChildrenRecursivelyToList(childList);
			}
		}
	}

	/// <summary>
	/// Moves a matching body part under addToParent, keeping its world pose, and recurses into its
	/// children with it as their new parent. A transform with no body part but a matching
	/// descendant is replaced by an empty holder so the hierarchy shape is kept. Any other
	/// transform is left in place and its subtree is not searched.
	/// </summary>
	private void moveMatchingChildBodyParts(Transform targetTransform, Transform addToParent, List<MechBodyPart> childPartsToDetach, List<MechBodyPart> childrenOfDetachedParts)
	{
		Transform newParentForChildren = null;

		MechBodyPart targetMechBodyPart = targetTransform.GetComponent<MechBodyPart>();
		if (targetMechBodyPart != null)
		{
			bool isChildToDetach = childPartsToDetach.Contains(targetMechBodyPart);
			bool isChildOfChildToDetach = childrenOfDetachedParts.Contains(targetMechBodyPart);

			if (isChildToDetach || isChildOfChildToDetach)
			{
				targetTransform.SetParent(addToParent, true);
				newParentForChildren = targetTransform;

				Volume volume = targetMechBodyPart.GetComponent<Volume>();
				// A detached part becomes a solid convex mesh collider so it can collide with the
				// world as debris.
				volume.CollisionTrigger = false;
				volume.ChangeCollisionMode(CollisionMode.MeshColliderConvex);

				targetMechBodyPart._numTimesCut = _numTimesCut;
			}
		}
		// Only create a new parent for children if there's no body part on this transform, and this transform has a body part child in any of its descendants
		else if (childrenContainBodyPart(targetTransform, childPartsToDetach, childrenOfDetachedParts))
		{
			GameObject newParent = new GameObject();
			// worldPositionStays is false, so the holder sits at addToParent's origin with
			// identity local rotation and scale.
			newParent.transform.SetParent(addToParent, false);

			newParentForChildren = newParent.transform;
		}

		if (newParentForChildren != null)
		{
			// Make a snapshot of the list of transforms so that we don't iterate over this as it changes
			List<Transform> childTransforms = new List<Transform>();
			for (int i = 0; i < targetTransform.childCount; i++)
			{
				childTransforms.Add(targetTransform.GetChild(i));
			}

			for (int i = 0; i < childTransforms.Count; i++)
			{
				moveMatchingChildBodyParts(childTransforms[i], newParentForChildren, childPartsToDetach, childrenOfDetachedParts);
			}
		}
	}

	public void SeverConnectionWithParent()
	{
		ParentConnection.MarkSevered();
	}

	// Can we reach the head, left arm, right arm, etc from this body part?
	public bool HasConnectionToChildBodyPart(MechBodyPart childBodyPart)
	{
		if (_childConnections != null)
		{
			for (int i = 0; i < _childConnections.Count; i++)
			{
				if (_childConnections[i].ChildBodyPart == childBodyPart)
				{
					return !_childConnections[i].HasBeenSevered();
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Recursive depth-first search of the transform and all its descendants for a part in either
	/// list.
	/// </summary>
	private bool childrenContainBodyPart(Transform targetTransform, List<MechBodyPart> bodyPartsToCheck1, List<MechBodyPart> bodyPartsToCheck2)
	{
		MechBodyPart targetMechBodyPart = targetTransform.GetComponent<MechBodyPart>();
		if (targetMechBodyPart != null)
		{
			if (bodyPartsToCheck1.Contains(targetMechBodyPart) || bodyPartsToCheck2.Contains(targetMechBodyPart))
				return true;
		}

		for (int i = 0; i < targetTransform.childCount; i++)
		{
			if (childrenContainBodyPart(targetTransform.GetChild(i), bodyPartsToCheck1, bodyPartsToCheck2))
				return true;
		}

		return false;
	}
	
	/// <summary>
	/// Searches under this part's siblings, not its own transform children. GetComponentInChildren
	/// also counts a MechBodyPart on the sibling itself.
	/// </summary>
	public bool HasBodyPartsInChildren()
	{
		for (int i = 0; i < transform.parent.childCount; i++)
		{
			Transform otherChild = transform.parent.GetChild(i);
			if (otherChild != transform && otherChild.GetComponentInChildren<MechBodyPart>() != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns false when there are no children at all. It returns true only when every parent-side
	/// seam voxel of every child, severed or not, is inactive or already hit (Value 1).
	/// </summary>
	public bool AreAllChildConnectionsDestroyed()
	{
		if (_childConnections == null || _childConnections.Count == 0)
			return false;

		Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();
		for (int i = 0; i < _childConnections.Count; i++)
		{
			for (int j = 0; j < _childConnections[i].PositionsInParent.Count; j++)
			{
				Voxel voxel = currentFrame.Voxels[_childConnections[i].PositionsInParent[j]];
				if (voxel.Active && voxel.Value != 1)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Sweeps the quad between the blade edge's previous and current positions through the volume,
	/// hitting every solid, unhit voxel it touches. Returns true when at least one voxel was hit,
	/// after splitting the body part.
	/// </summary>
	public bool TryCutVolume(Vector3 lastEdgePosition1, Vector3 lastEdgePosition2, Vector3 newEdgePosition1, Vector3 newEdgePosition2, int attackID, bool KnockbackOnImpact, Character damageOrigin)
	{
		Frame currentFrame = _volume.GetCurrentFrame();

		float spaceBetweenSamples = 0.03f;

		// Sampling is done in frame-local space, so voxel lookups line up with the volume's own
		// axes.
		Vector3 l1 = currentFrame.transform.InverseTransformPoint(lastEdgePosition1);
		Vector3 l2 = currentFrame.transform.InverseTransformPoint(lastEdgePosition2);
		Vector3 n1 = currentFrame.transform.InverseTransformPoint(newEdgePosition1);
		Vector3 n2 = currentFrame.transform.InverseTransformPoint(newEdgePosition2);

		Vector3 l1ToN1 = n1 - l1;
		Vector3 l2ToN2 = n2 - l2;

		// When neither edge moved there is nothing to sweep, and returning early also keeps
		// stepCount above zero for the division below.
		if (l1ToN1.magnitude == 0 && l2ToN2.magnitude == 0)
			return false;

		// Get the rough slice direction
		Vector3 sliceDirection = newEdgePosition1 - lastEdgePosition1 + newEdgePosition2 - lastEdgePosition2;
		Vector3 sliceDirectionNormalized = sliceDirection.normalized;

		float furthestDistance = Mathf.Max(l1ToN1.magnitude, l2ToN2.magnitude);

		bool destroyedVoxel = false;

		List<PicaVoxelPoint> pointsCut = new List<PicaVoxelPoint>();

		// Samples rows about 0.03 local units apart along the longer edge path. For example, 0.1
		// of travel gives CeilToInt(3.34) = 4 steps, so rows at t = 0, 0.25, 0.5, 0.75 and 1.
		int stepCount = Mathf.CeilToInt(furthestDistance / spaceBetweenSamples);
		for (int i = 0; i <= stepCount; i++)
		{
			float distanceValue = (float)i / stepCount;

			Vector3 xyz;
			xyz.x = l1.x + l1ToN1.x * distanceValue;
			xyz.y = l1.y + l1ToN1.y * distanceValue;
			xyz.z = l1.z + l1ToN1.z * distanceValue;

			Vector3 abc;
			abc.x = l2.x + l2ToN2.x * distanceValue;
			abc.y = l2.y + l2ToN2.y * distanceValue;
			abc.z = l2.z + l2ToN2.z * distanceValue;

			Vector3 xyzToAbc;
			xyzToAbc.x = abc.x - xyz.x;
			xyzToAbc.y = abc.y - xyz.y;
			xyzToAbc.z = abc.z - xyz.z;

			// Within each row, samples between the two edge points with the same spacing.
			int furthestAbcStepCount = Mathf.CeilToInt(xyzToAbc.magnitude / spaceBetweenSamples);
			for (int j = 0; j <= furthestAbcStepCount; j++)
			{
				float abcDistanceValue = (float)j / furthestAbcStepCount;

				Vector3 currentPosition;
				currentPosition.x = xyz.x + xyzToAbc.x * abcDistanceValue;
				currentPosition.y = xyz.y + xyzToAbc.y * abcDistanceValue;
				currentPosition.z = xyz.z + xyzToAbc.z * abcDistanceValue;

				Voxel? voxel = currentFrame.GetVoxelAtLocalPosition(currentPosition);

				// Value 1 marks a voxel already hit, so it is not cut again.
				if (voxel != null && voxel.Value.Active && voxel.Value.Value != 1)
				{
					PicaVoxelPoint picaVoxelPoint = currentFrame.GetVoxelArrayPositionFromLocalPos(currentPosition);

					if (HasDestroyedVoxel(picaVoxelPoint))
					{
						continue;
					}

					DestroyVoxelAfterWait(picaVoxelPoint);

					Voxel voxelCopy = new Voxel
					{
						Color = voxel.Value.Color,
						State = VoxelState.Active
					};

					Vector3 worldPosition = currentFrame.transform.TransformPoint(currentPosition);

					Frame volumeFrame = _volume.GetCurrentFrame();
					Vector3 volumeCenter = volumeFrame.GetVoxelWorldPosition(volumeFrame.XSize / 2, volumeFrame.YSize / 2, volumeFrame.ZSize / 2);
					// Particles fly outward from the volume centre, biased along the slice.
					Vector3 particleSprayDirection = (worldPosition - volumeCenter).normalized + sliceDirectionNormalized;

					VoxelParticleSystem.Instance.SpawnSingle(worldPosition, voxelCopy, _volume.VoxelSize * 0.75f, 1.0f * particleSprayDirection);
					VoxelParticleSystem.Instance.SpawnSingle(worldPosition, voxelCopy, _volume.VoxelSize * 0.75f, 3.0f * sliceDirectionNormalized + 1.0f * particleSprayDirection);

					pointsCut.Add(picaVoxelPoint);
					// The voxel stays active in the hit colour with Value 1 until Update
					// deactivates it, showing the slash line for VoxelCutDuration.
					currentFrame.SetVoxelAtArrayPosition(picaVoxelPoint,
						new Voxel
						{
							Color = Singleton<AttackManager>.Instance.HitColor,
							State = VoxelState.Active,
							Value = 1
						});

					destroyedVoxel = true;
				}
			}
		}

		if (destroyedVoxel)
		{
			_numTimesCut++;
			DisconnectSegmentsAfterCut(pointsCut, attackID, sliceDirectionNormalized, KnockbackOnImpact, damageOrigin);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Shatters the volume into up to numPieces pieces by growing regions outward from the voxel
	/// closest to the impact. It sprays particles along each piece's border and splits the pieces
	/// through DisconnectSegmentsAfterCut with knockback on.
	/// </summary>
	public void CrackVolumeAround(Vector3 impactCenterPointPosition, Vector3 impactDirection, int attackID, Character damageOrigin, int numPieces)
	{
		Frame currentFrame = _volume.GetCurrentFrame();

		PicaVoxelPoint impactCenterPointAsPositionInVolume = GetPositionWithVoxelClosestTo(currentFrame, impactCenterPointPosition);

		// Start expanding from the one voxel
		List<ExpandingVoxelGroup> expandingVoxelGroups = new List<ExpandingVoxelGroup>();
		expandingVoxelGroups.Add(new ExpandingVoxelGroup(currentFrame));
		expandingVoxelGroups[0].ExpandToPosition(impactCenterPointAsPositionInVolume, expandingVoxelGroups);

		// Expand the first group until it has enough positions to seed the other pieces
		while (expandingVoxelGroups[0].GetPositionsToExpandToCount() > 0 && expandingVoxelGroups[0].GetPositionsToExpandToCount() < numPieces - 1)
		{
			expandingVoxelGroups[0].TryExpandToRandomPosition(expandingVoxelGroups);
		}

		// Start subsequent groups from other random voxels in the first group
		for (int i = 1; i < numPieces; i++)
		{
			// If group 0 has no frontier left, fewer pieces are made than asked for.
			if (expandingVoxelGroups[0].GetPositionsToExpandToCount() == 0)
				break;

			PicaVoxelPoint position = expandingVoxelGroups[0].PopRandomPositionToExpandTo(expandingVoxelGroups);
			expandingVoxelGroups.Add(new ExpandingVoxelGroup(currentFrame));
			expandingVoxelGroups[i].ExpandToPosition(position, expandingVoxelGroups);
		}

		bool stillExpanding = true;
		// Round-robin growth: each pass lets every group try one step, and growth stops after a
		// pass in which no group grew.
		while (stillExpanding)
		{
			stillExpanding = false;
			for (int j = 0; j < expandingVoxelGroups.Count; j++)
			{
				if (expandingVoxelGroups[j].TryExpandToRandomPosition(expandingVoxelGroups))
					stillExpanding = true;
			}
		}

		_numTimesCut++;

		List<List<PicaVoxelPoint>> connectedVoxelGroups = new List<List<PicaVoxelPoint>>();
		for (int i = 0; i < expandingVoxelGroups.Count; i++)
		{
			connectedVoxelGroups.Add(expandingVoxelGroups[i].GetPositionsExpandedTo());

			List<PicaVoxelPoint> borderPoints = expandingVoxelGroups[i].GetPositionsNextToNeighbours();

			// At most 20 particles per piece, from every tenth border point (indices 0, 10, …,
			// 190).
			for (int j = 0, k = 0; k < borderPoints.Count && j < 20; j++, k += 10)
			{
				Vector3 position = currentFrame.GetVoxelWorldPosition(borderPoints[k].X, borderPoints[k].Y, borderPoints[k].Z);
				Voxel? originalVoxel = currentFrame.GetVoxelAtArrayPosition(borderPoints[k]);
				Voxel particleVoxel = new Voxel
				{
					Color = originalVoxel.Value.Color,
					State = VoxelState.Active,
				};

				VoxelParticleSystem.Instance.SpawnSingle(position, particleVoxel, _volume.VoxelSize, impactDirection * 7 + new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f)));
			}
		}

		DisconnectSegmentsAfterCut(connectedVoxelGroups, attackID, impactDirection, true, damageOrigin);
	}

	/// <summary>
	/// Brute-force scan of every voxel for the solid, unhit one nearest the point, by squared
	/// distance in array coordinates. It returns (0, 0, 0) when no such voxel exists.
	/// </summary>
	private PicaVoxelPoint GetPositionWithVoxelClosestTo(Frame currentFrame, Vector3 worldPosition)
	{
		PicaVoxelPoint worldPositionAsPositionInVolume = currentFrame.GetVoxelArrayPosition(worldPosition);

		// -1 means no candidate has been found yet.
		float closestDistance = -1;
		PicaVoxelPoint closestPoint = new PicaVoxelPoint(0, 0, 0);

		for (int x = 0; x < currentFrame.XSize; x++)
		{
			for (int y = 0; y < currentFrame.YSize; y++)
			{
				for (int z = 0; z < currentFrame.ZSize; z++)
				{
					Voxel? voxel = currentFrame.GetVoxelAtArrayPosition(x, y, z);

					if (voxel != null && voxel.Value.Active && voxel.Value.Value != 1)
					{
						float xDelta = (x - worldPositionAsPositionInVolume.X);
						float yDelta = (y - worldPositionAsPositionInVolume.Y);
						float zDelta = (z - worldPositionAsPositionInVolume.Z);
						float squaredDistance = xDelta * xDelta + yDelta * yDelta + zDelta * zDelta;

						if (closestDistance < 0 || squaredDistance < closestDistance)
						{
							closestDistance = squaredDistance;
							closestPoint.X = x;
							closestPoint.Y = y;
							closestPoint.Z = z;
						}
					}
				}
			}
		}

		return closestPoint;
	}

	/// <summary>
	/// Samples the segment from lastPosition to newPosition about every 0.03 world units. At the
	/// first solid voxel not already queued, it destroys a cube of side 2 × radius + 1 around it
	/// (radius 1 gives 27 candidates), then stops sampling.
	/// </summary>
	public bool TryStabVolume(Vector3 lastPosition, Vector3 newPosition, int attackID, int voxelDestructionRadius, Character damageOrigin)
	{
		Frame currentFrame = _volume.GetCurrentFrame();

		float spaceBetweenSamples = 0.03f;

		Vector3 sphereMoveDelta = newPosition - lastPosition;
		Vector3 sphereMoveDeltaNormalized = sphereMoveDelta.normalized;

		bool destroyedVoxel = false;
		
		List<PicaVoxelPoint> pointsCut = new List<PicaVoxelPoint>();

		int stepCount = Mathf.CeilToInt(sphereMoveDelta.magnitude / spaceBetweenSamples);
		for (int stepIndex = 0; stepIndex <= stepCount; stepIndex++)
		{
			Vector3 checkPoint = lastPosition + sphereMoveDelta * ((float)stepIndex / stepCount);

			Vector3 volumeFrameCenter = currentFrame.GetVoxelWorldPosition(currentFrame.XSize / 2, currentFrame.YSize / 2, currentFrame.ZSize / 2);

			Voxel? voxel = currentFrame.GetVoxelAtWorldPosition(checkPoint);
			if (voxel != null && voxel.Value.Active && voxel.Value.Value != 1)
			{
				PicaVoxelPoint picaVoxelPoint = currentFrame.GetVoxelArrayPosition(checkPoint);

				// An already-queued voxel is skipped and sampling continues further along the
				// segment.
				if (HasDestroyedVoxel(picaVoxelPoint))
				{
					continue;
				}

				destroyedVoxel = true;

				for (int xOffset = -voxelDestructionRadius; xOffset <= voxelDestructionRadius; xOffset++)
				{
					for (int yOffset = -voxelDestructionRadius; yOffset <= voxelDestructionRadius; yOffset++)
					{
						for (int zOffset = -voxelDestructionRadius; zOffset <= voxelDestructionRadius; zOffset++)
						{
							tryDestroyVoxel(currentFrame, picaVoxelPoint.X + xOffset, picaVoxelPoint.Y + yOffset, picaVoxelPoint.Z + zOffset, volumeFrameCenter, sphereMoveDeltaNormalized, pointsCut);
						}
					}
				}

				break;
			}
		}

		if (destroyedVoxel)
		{
			// Stabs always request knockback, unlike cuts, which pass the caller's flag.
			DisconnectSegmentsAfterCut(pointsCut, attackID, sphereMoveDeltaNormalized, true, damageOrigin);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Hits one voxel if it is solid, unhit and not queued: it queues it, sprays one particle
	/// outward from the volume centre along the impact, records the point and repaints it as a
	/// Value 1 hit voxel.
	/// </summary>
	private void tryDestroyVoxel(Frame currentFrame, int x, int y, int z, Vector3 volumeWorldCenter, Vector3 impactDirection, List<PicaVoxelPoint> pointsCut)
	{
		Voxel? voxel = currentFrame.GetVoxelAtArrayPosition(x, y, z);
		if (voxel != null && voxel.Value.Active && voxel.Value.Value != 1)
		{
			PicaVoxelPoint picaVoxelPoint = new PicaVoxelPoint(x, y, z);
			if (HasDestroyedVoxel(picaVoxelPoint))
			{
				return;
			}

			DestroyVoxelAfterWait(picaVoxelPoint);

			Voxel voxelCopy = new Voxel
			{
				Color = voxel.Value.Color,
				State = VoxelState.Active
			};

			Vector3 voxelPosition = currentFrame.GetVoxelWorldPosition(x, y, z);
			Vector3 particleSprayDirection = (voxelPosition - volumeWorldCenter).normalized + impactDirection;

			VoxelParticleSystem.Instance.SpawnSingle(voxelPosition, voxelCopy, _volume.VoxelSize, 3 * particleSprayDirection);
			pointsCut.Add(picaVoxelPoint);
			currentFrame.SetVoxelAtArrayPosition(picaVoxelPoint,
				new Voxel
				{
					Color = Singleton<AttackManager>.Instance.HitColor,
					State = VoxelState.Active,
					Value = 1
				});
		}
	}

	public Character GetOwner()
	{
		return GetComponentInParent<Character>();
	}

	/// <summary>
	/// Copies only the environment-damage flag and the cut count; CanBeDamaged and the connections
	/// are not copied.
	/// </summary>
	public void CopyValuesFromOldBodyPart(MechBodyPart oldMechBodyPart)
	{
		CanBeDamagedByEnvironment = oldMechBodyPart.CanBeDamagedByEnvironment;
		SetNumTimesCut(oldMechBodyPart.GetNumTimesCut());
	}

	public int GetLastDamageByAttackID()
	{
		return _lastDamagedByAttackID;
	}

	/// <summary>
	/// Raised with the attack ID, impact direction and attacker at the start of
	/// DisconnectSegmentsAfterCut, before any pieces are split off.
	/// </summary>
	public event Action<int, Vector3, Character> BodyPartDamaged;

	// ParentConnection.PositionsInChild = list of the voxel indices on the child body part that are connected to the parent
	// ParentConnection.PositionsInParent = list of the voxel indices on the parent body part that are connected to the child
	private void populateBodyPartConnectionLists()
	{
		Volume ourVolume = GetComponent<Volume>();
		Frame ourFrame = GetComponent<Volume>().GetCurrentFrame();

		MechBodyPart ourMechBodyPart = ourVolume.GetComponent<MechBodyPart>();

		Volume parentVolume;
		if (ConnectedParentOverride != null)
		{
			parentVolume = ConnectedParentOverride;
		}
		else
		{
			// Without an override, the parent volume is found by searching up the transform
			// hierarchy.
			parentVolume = findParentVolume(transform.parent, transform);
		}

		if (parentVolume == null)
		{
			return;
		}

		Frame parentFrame = parentVolume.GetCurrentFrame();
		MechBodyPart parentMechBodyPart = parentVolume.GetComponent<MechBodyPart>();

		for (int x = 0; x < ourFrame.XSize; x++)
		{
			for (int y = 0; y < ourFrame.YSize; y++)
			{
				for (int z = 0; z < ourFrame.ZSize; z++)
				{
					Voxel? ourVoxel = ourFrame.GetVoxelAtArrayPosition(x, y, z);
					if (ourVoxel != null && ourVoxel.Value.Active)
					{
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 1, 0, 0);
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, -1, 0, 0);

						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, 1, 0);
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, -1, 0);

						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, 0, 1);
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, 0, -1);
					}
				}
			}
		}

		// Keeps only the seam voxels in the highest Y layer. It finds that layer among the
		// recorded child positions, clears both lists and rebuilds them from those voxels alone.
		if (OnlyConnectTopYToParent)
		{
			List<PicaVoxelPoint> possibleConnections = new List<PicaVoxelPoint>();

			int highestYValue = -100000;

			for (int x = 0; x < ourFrame.XSize; x++)
			{
				for (int y = 0; y < ourFrame.YSize; y++)
				{
					for (int z = 0; z < ourFrame.ZSize; z++)
					{
						int arrayIndex = ourFrame.GetArrayIndex(x, y, z);

						if (ParentConnection.PositionsInChild.Contains(arrayIndex))
						{
							// highestYValue starts negative, so the first recorded seam voxel
							// always sets the layer.
							if (highestYValue < 0 || y > highestYValue)
							{
								highestYValue = y;
								possibleConnections.Clear();
							}

							if (y == highestYValue)
							{
								possibleConnections.Add(new PicaVoxelPoint(x, y, z));
							}
						}
					}
				}
			}

			if (possibleConnections.Count > 0)
			{
				ParentConnection.ClearPositions();

				for (int i = 0; i < possibleConnections.Count; i++)
				{
					int x = possibleConnections[i].X;
					int y = possibleConnections[i].Y;
					int z = possibleConnections[i].Z;

					Voxel? ourVoxel = ourFrame.GetVoxelAtArrayPosition(x, y, z);

					if (ourVoxel != null && ourVoxel.Value.Active)
					{
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 1, 0, 0);
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, -1, 0, 0);

						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, 1, 0);
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, -1, 0);

						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, 0, 1);
						addParentConnectionIfPresent(x, y, z, ourFrame, ourMechBodyPart, parentFrame, parentMechBodyPart, 0, 0, -1);
					}
				}
			}
		}

		print(this.gameObject.name + " " + transform.parent.gameObject.name + " ||| parent connections: " + ParentConnection.PositionsInChild.Count);
	}

	/// <summary>
	/// Records one seam pair when the neighbour's world position falls inside the parent's Hitbox
	/// bounds, if it has one, and lands on an active parent voxel no more than 1.25 voxel sizes
	/// from this voxel.
	/// </summary>
	private void addParentConnectionIfPresent(int ourX, int ourY, int ourZ, Frame ourFrame, MechBodyPart ourBodyPart, Frame parentFrame, MechBodyPart parentBodyPart, int offsetX, int offsetY, int offsetZ)
	{
		Vector3 ourVoxelWorldPosition = ourFrame.GetVoxelWorldPosition(ourX, ourY, ourZ);
		Vector3 relativeVoxelWorldPosition = ourFrame.GetVoxelWorldPosition(ourX + offsetX, ourY + offsetY, ourZ + offsetZ);

		Transform hitboxTransform = TransformUtils.FindChildRecursive(parentBodyPart.transform, "Hitbox");
		if (hitboxTransform != null)
		{
			// The hitbox is switched on only to read its collider bounds, then switched off again
			// whichever way the test goes.
			hitboxTransform.gameObject.SetActive(true);
			Collider hitboxCollider = hitboxTransform.GetComponent<Collider>();
			hitboxCollider.enabled = true;

			if (!hitboxCollider.bounds.Contains(relativeVoxelWorldPosition))
			{
				hitboxTransform.gameObject.SetActive(false);
				return;
			}

			hitboxTransform.gameObject.SetActive(false);
		}

		Voxel? parentVoxelAtPosition = parentFrame.GetVoxelAtWorldPosition(relativeVoxelWorldPosition);
		if (parentVoxelAtPosition != null && parentVoxelAtPosition != null)
		{
			if (parentVoxelAtPosition.Value.Active)
			{
				PicaVoxelPoint parentPoint = parentFrame.GetVoxelArrayPosition(relativeVoxelWorldPosition);

				Vector3 parentVoxelWorldPosition = parentFrame.GetVoxelWorldPosition(parentPoint.X, parentPoint.Y, parentPoint.Z);
				Vector3 ourVoxelWorldPositionInFullScaleCoordinates = ourFrame.GetVoxelWorldPosition(ourX, ourY, ourZ);
				float distance = (parentVoxelWorldPosition - ourVoxelWorldPositionInFullScaleCoordinates).magnitude;
				// Rejects parent voxels found by rounding into a neighbouring cell that is too far
				// from this voxel's centre.
				if (distance > parentFrame.ParentVolume.VoxelSize * 1.25f)
				{
					return;
				}

				int ourArrayIndex = ourFrame.GetArrayIndex(ourX, ourY, ourZ);
				int parentArrayIndex = parentFrame.GetArrayIndex(parentPoint.X, parentPoint.Y, parentPoint.Z);

				// Setting both ends here is what links this part to the parent that Awake later
				// registers with.
				ParentConnection.ParentBodyPart = parentBodyPart;
				ParentConnection.ChildBodyPart = this;

				ParentConnection.PositionsInChild.Add(ourArrayIndex);
				ParentConnection.PositionsInParent.Add(parentArrayIndex);
			}
		}
	}

	/// <summary>
	/// Climbs the hierarchy and returns the first direct child with a Volume at the lowest level
	/// that has one. It stops before any ancestor whose parent holds a FirstPersonMover, returning
	/// null.
	/// </summary>
	private Volume findParentVolume(Transform parentTransform, Transform originalTransform)
	{
		Volume volumeInChildren = findVolumeInChildren(parentTransform, originalTransform);

		if (volumeInChildren != null)
			return volumeInChildren;

		if (parentTransform.parent != null && parentTransform.parent.GetComponent<FirstPersonMover>() == null)
		{
			return findParentVolume(parentTransform.parent, originalTransform);
		}

		return null;
	}

	private Volume findVolumeInChildren(Transform transformToSearch, Transform originalTransform)
	{
		// This part's own parent level is skipped, so a sibling volume is never picked as the
		// parent.
		if (transformToSearch == originalTransform.parent)
			return null;

		for (int i = 0; i < transformToSearch.childCount; i++)
		{
			Transform child = transformToSearch.GetChild(i);
			Volume volume = child.GetComponent<Volume>();

			if (volume != null)
				return volume;
		}

		return null;
	}
}
