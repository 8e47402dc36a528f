using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of one prefab. A returned instance is only deactivated: it keeps its parent
/// and place until it is handed out again, so callers that walk a parent's children can return
/// them as they go. Callers set the parent they need after taking an instance; a new instance
/// starts at the scene root. MaxCount is how many instances to create in advance (read by the
/// callers that pre-create); the pool itself grows as needed.
/// </summary>
[Serializable]
public class PooledPrefab
{
	public Transform Prefab;

	public int MaxCount;

	[NonSerialized]
	private List<GameObject> _allObjects;

	[NonSerialized]
	private List<GameObject> _availableObjects;

	/// <summary>
	/// forceNew skips reuse and always instantiates, for filling the pool in advance.
	/// </summary>
	public Transform InstantiateNewObject(bool forceNew = false)
	{
		ensureLists();
		GameObject pooledObject = forceNew ? null : takeAvailableObject();
		if (pooledObject == null)
		{
			pooledObject = createObject();
		}
		pooledObject.SetActive(true);
		return pooledObject.transform;
	}

	/// <summary>
	/// skipExpandIfPoolIsEmpty is accepted for the callers' sake and changes nothing here: every
	/// returned object is kept for reuse.
	/// </summary>
	public void DestroyObject(GameObject pooledObject, bool skipExpandIfPoolIsEmpty = false)
	{
		ensureLists();
		if (_availableObjects.Contains(pooledObject))
		{
			return;
		}
		if (!_allObjects.Contains(pooledObject))
		{
			_allObjects.Add(pooledObject);
		}
		pooledObject.SetActive(false);
		_availableObjects.Add(pooledObject);
	}

	/// <summary>
	/// Returns every instance still out, wherever it is.
	/// </summary>
	public void DestroyAllObjects()
	{
		ensureLists();
		removeDestroyedObjects();
		GameObject[] allObjects = _allObjects.ToArray();
		for (int i = 0; i < allObjects.Length; i++)
		{
			DestroyObject(allObjects[i]);
		}
	}

	private void ensureLists()
	{
		if (_allObjects == null)
		{
			_allObjects = new List<GameObject>();
			_availableObjects = new List<GameObject>();
		}
	}

	private GameObject takeAvailableObject()
	{
		removeDestroyedObjects();
		if (_availableObjects.Count == 0)
		{
			return null;
		}
		GameObject pooledObject = _availableObjects[0];
		_availableObjects.RemoveAt(0);
		return pooledObject;
	}

	/// <summary>
	/// An instance can be destroyed with its parent (a level, a container); it is forgotten then.
	/// </summary>
	private void removeDestroyedObjects()
	{
		_allObjects.RemoveAll(pooledObject => pooledObject == null);
		_availableObjects.RemoveAll(pooledObject => pooledObject == null);
	}

	private GameObject createObject()
	{
		Transform newTransform = UnityEngine.Object.Instantiate(Prefab);
		PooledPrefabReference reference = newTransform.GetComponent<PooledPrefabReference>();
		if (reference == null)
		{
			reference = newTransform.gameObject.AddComponent<PooledPrefabReference>();
		}
		reference.OwnerPool = this;
		_allObjects.Add(newTransform.gameObject);
		return newTransform.gameObject;
	}
}
