// Stand-in part of the iTween stand-in (see iTween.cs): the component that runs one object's
// tweens each frame. It only interpolates transforms and values; it draws and simulates nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal sealed class iTweenRunner : MonoBehaviour
{
	internal enum Kind
	{
		Move,
		Rotate,
		Scale,
		Shake,
		Value
	}

	private sealed class Tween
	{
		public Kind Kind;
		public string Name;
		public float Time;
		public float Delay;
		public iTween.EaseType Ease;
		public bool IsLocal;
		public Vector3[] Points;
		public Vector3 From;
		public Vector3 To;
		public Delegate OnUpdate;
		public Action OnComplete;
		public float Elapsed;
		public bool HasStarted;
	}

	/// <summary>
	/// The fixed seed makes every run shake the same way, unlike iTween, which draws each offset
	/// from Unity's Random.
	/// </summary>
	private static readonly System.Random _shakeRandom = new System.Random(0);

	private readonly List<Tween> _tweens = new List<Tween>();

	internal void Add(Kind kind, Hashtable args)
	{
		Tween tween = new Tween
		{
			Kind = kind,
			Name = (string)args["name"],
			Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f,
			Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f,
			Ease = args.ContainsKey("easetype") ? (iTween.EaseType)args["easetype"] : iTween.EaseType.easeInOutQuad,
			IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"],
			OnUpdate = (Delegate)args["onupdate"],
			OnComplete = (Action)args["oncomplete"]
		};
		switch (kind)
		{
			case Kind.Move:
				tween.Points = args.ContainsKey("path") ? (Vector3[])((Vector3[])args["path"]).Clone() : new[] { (Vector3)args["position"] };
				break;
			case Kind.Rotate:
				tween.To = (Vector3)args["rotation"];
				break;
			case Kind.Scale:
				tween.To = (Vector3)args["scale"];
				break;
			case Kind.Shake:
				tween.To = (Vector3)args["amount"];
				break;
			case Kind.Value:
				tween.From = toVector3(args["from"]);
				tween.To = toVector3(args["to"]);
				break;
		}
		_tweens.RemoveAll(running => running.Kind == kind && running.Name == tween.Name);
		_tweens.Add(tween);
	}

	internal void StopAll()
	{
		_tweens.Clear();
	}

	/// <summary>
	/// Runs over a copy: a completion callback may start or stop tweens on this object.
	/// </summary>
	private void Update()
	{
		Tween[] tweens = _tweens.ToArray();
		for (int i = 0; i < tweens.Length; i++)
		{
			Tween tween = tweens[i];
			if (!_tweens.Contains(tween) || !step(tween))
			{
				continue;
			}
			_tweens.Remove(tween);
			if (tween.OnComplete != null)
			{
				tween.OnComplete();
			}
		}
	}

	/// <summary>
	/// Advances one frame; true when the tween has reached its end.
	/// </summary>
	private bool step(Tween tween)
	{
		if (!tween.HasStarted)
		{
			tween.Delay -= UnityEngine.Time.deltaTime;
			if (tween.Delay > 0f)
			{
				return false;
			}
			tween.HasStarted = true;
			begin(tween);
		}
		else
		{
			tween.Elapsed += UnityEngine.Time.deltaTime;
		}
		float percent = tween.Time <= 0f ? 1f : Mathf.Clamp01(tween.Elapsed / tween.Time);
		apply(tween, percent);
		return percent >= 1f;
	}

	/// <summary>
	/// Start values are read when the delay is over. A path starts from the object's position.
	/// </summary>
	private void begin(Tween tween)
	{
		switch (tween.Kind)
		{
			case Kind.Move:
				Vector3[] points = new Vector3[tween.Points.Length + 1];
				points[0] = tween.IsLocal ? transform.localPosition : transform.position;
				Array.Copy(tween.Points, 0, points, 1, tween.Points.Length);
				tween.Points = points;
				break;
			case Kind.Rotate:
				tween.From = tween.IsLocal ? transform.localEulerAngles : transform.eulerAngles;
				break;
			case Kind.Scale:
				tween.From = transform.localScale;
				break;
			case Kind.Shake:
				tween.From = transform.localPosition;
				break;
		}
	}

	private void apply(Tween tween, float percent)
	{
		bool isEnd = percent >= 1f;
		float eased = ease(tween.Ease, percent);
		switch (tween.Kind)
		{
			case Kind.Move:
				Vector3 position = isEnd ? tween.Points[tween.Points.Length - 1] : pointAlongPath(tween.Points, eased);
				if (tween.IsLocal)
				{
					transform.localPosition = position;
				}
				else
				{
					transform.position = position;
				}
				break;
			case Kind.Rotate:
				Vector3 euler = isEnd ? tween.To : new Vector3(
					tween.From.x + Mathf.DeltaAngle(tween.From.x, tween.To.x) * eased,
					tween.From.y + Mathf.DeltaAngle(tween.From.y, tween.To.y) * eased,
					tween.From.z + Mathf.DeltaAngle(tween.From.z, tween.To.z) * eased);
				if (tween.IsLocal)
				{
					transform.localEulerAngles = euler;
				}
				else
				{
					transform.eulerAngles = euler;
				}
				break;
			case Kind.Scale:
				transform.localScale = isEnd ? tween.To : Vector3.LerpUnclamped(tween.From, tween.To, eased);
				break;
			case Kind.Shake:
				float strength = 1f - percent;
				transform.localPosition = isEnd ? tween.From : tween.From + new Vector3(
					tween.To.x * randomSigned() * strength,
					tween.To.y * randomSigned() * strength,
					tween.To.z * randomSigned() * strength);
				break;
			case Kind.Value:
				Vector3 value = isEnd ? tween.To : Vector3.LerpUnclamped(tween.From, tween.To, eased);
				if (tween.OnUpdate is Action<float>)
				{
					((Action<float>)tween.OnUpdate)(value.x);
				}
				else if (tween.OnUpdate is Action<Vector2>)
				{
					((Action<Vector2>)tween.OnUpdate)(new Vector2(value.x, value.y));
				}
				break;
		}
	}

	/// <summary>
	/// Straight segments, walked at an even speed by length.
	/// </summary>
	private static Vector3 pointAlongPath(Vector3[] points, float percent)
	{
		// iTween moves along a curved spline through path points; this stub goes in straight lines
		// between them.
		float totalLength = 0f;
		for (int i = 1; i < points.Length; i++)
		{
			totalLength += (points[i] - points[i - 1]).magnitude;
		}
		float distanceLeft = percent * totalLength;
		for (int i = 1; i < points.Length; i++)
		{
			float segmentLength = (points[i] - points[i - 1]).magnitude;
			if (segmentLength > 0f && distanceLeft <= segmentLength)
			{
				return Vector3.LerpUnclamped(points[i - 1], points[i], distanceLeft / segmentLength);
			}
			distanceLeft -= segmentLength;
		}
		return points[points.Length - 1];
	}

	private static float ease(iTween.EaseType easeType, float t)
	{
		switch (easeType)
		{
			case iTween.EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			// Every ease type but easeInOutQuad is linear in this stub, unlike iTween, which gives
			// each type its own curve.
			default:
				return t;
		}
	}

	private static Vector3 toVector3(object value)
	{
		if (value is float)
		{
			return new Vector3((float)value, 0f, 0f);
		}
		Vector2 vector = (Vector2)value;
		return new Vector3(vector.x, vector.y, 0f);
	}

	private static float randomSigned()
	{
		return (float)(_shakeRandom.NextDouble() * 2.0 - 1.0);
	}
}
