/*
 * Draws a fading sword trail from point pairs: each AddPoints call appends one pair, and every
 * frame both points of each pair move toward their midpoint until they nearly meet, when the pair
 * is dropped. Once empty, the vertex count is cleared and AttackID returns to -1 so the manager
 * can reuse this renderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwordLineRenderer : MonoBehaviour
{
	public void Awake()
	{
		AttackID = -1;
		_lineRenderer = base.GetComponent<LineRenderer>();
		_worldPositions = new List<Vector3>();
	}

	public void AddPoints(Vector3 point1, Vector3 point2)
	{
		_worldPositions.Add((!_flip) ? point2 : point1);
		_worldPositions.Add((!_flip) ? point1 : point2);
		_flip = !_flip;
	}

	public int AttackID { get; set; }

	private void Update()
	{
		float shrinkDistance = 1f * Time.deltaTime;
		// Walks backwards in steps of two so removing a pair never shifts pairs still to visit; a
		// pair 1.0 apart starts 0.5 from its midpoint and, moving 1 unit per second, drops after
		// about 0.4 seconds.
		for (int i = _worldPositions.Count - 1; i >= 0; i -= 2)
		{
			Vector3 point1 = _worldPositions[i - 1];
			Vector3 point2 = _worldPositions[i];
			Vector3 midpoint = (point1 + point2) / 2f;
			_worldPositions[i - 1] = point1 + (midpoint - point1).normalized * shrinkDistance;
			_worldPositions[i] = point2 + (midpoint - point2).normalized * shrinkDistance;
			if ((_worldPositions[i] - midpoint).magnitude < 0.1f)
			{
				_worldPositions.RemoveAt(i - 1);
				_worldPositions.RemoveAt(i - 1);
				if (_worldPositions.Count == 0)
				{
					_lineRenderer.SetVertexCount(0);
					AttackID = -1;
				}
			}
		}
		if (_worldPositions.Count > 0)
		{
			_lineRenderer.SetVertexCount(_worldPositions.Count);
			for (int j = 0; j < _worldPositions.Count; j++)
			{
				_lineRenderer.SetPosition(j, _worldPositions[j]);
			}
		}
	}

	private bool _flip;
	private List<Vector3> _worldPositions;
	private LineRenderer _lineRenderer;
}
