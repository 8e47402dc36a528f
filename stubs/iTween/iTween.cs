// Stand-in for the iTween tween library: only the static calls the game makes (MoveTo, RotateTo,
// ScaleTo, ShakePosition, ValueTo, Stop, the EaseType names its settings use).
// It does: move (to a point or along a path of straight segments), rotate (euler angles, each the
// short way round), scale (local scale), shake the local position by a shrinking random amount and
// put it back, and tween a float or Vector2 handed to an update callback. Tweens run for real over
// frames in scaled time (Time.deltaTime) on an iTweenRunner component added to the target; they
// start after "delay" seconds, reading the start values then, and on the last frame set the exact
// end value and call "oncomplete". A time of 0 or less ends on the runner's first Update after
// the delay. A new tween replaces an unfinished one of the same kind on the same object (ValueTo:
// of the same "name"), whose oncomplete is then never called; Stop drops all of the object's
// tweens. Nothing runs while the object is inactive.
// It does not: read method names from strings ("oncomplete"/"onupdate" take delegates:
// System.Action, System.Action<float>, System.Action<Vector2>), curve paths, ignore the time
// scale, loop, ping-pong, or offer any other iTween call, key or ease curve.
using System.Collections;
using UnityEngine;

public static class iTween
{
	public enum EaseType
	{
		linear,
		easeInOutQuad
	}

	/// <summary>Moves to a world position with easeInOutQuad.</summary>
	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		Hashtable args = new Hashtable();
		args["position"] = position;
		args["time"] = time;
		args["easetype"] = EaseType.easeInOutQuad;
		MoveTo(target, args);
	}

	/// <summary>Keys: "position" (Vector3) or "path" (Vector3[]), "islocal", plus the common keys.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		start(target, iTweenRunner.Kind.Move, args);
	}

	/// <summary>Keys: "rotation" (euler angles), "islocal", plus the common keys.</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		start(target, iTweenRunner.Kind.Rotate, args);
	}

	/// <summary>Keys: "scale" (local scale), plus the common keys.</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		start(target, iTweenRunner.Kind.Scale, args);
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Hashtable args = new Hashtable();
		args["amount"] = amount;
		args["time"] = time;
		start(target, iTweenRunner.Kind.Shake, args);
	}

	/// <summary>Keys: "from", "to" (float or Vector2), "onupdate", "name", plus the common keys.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		start(target, iTweenRunner.Kind.Value, args);
	}

	public static void Stop(GameObject target)
	{
		iTweenRunner runner = target.GetComponent<iTweenRunner>();
		if (runner != null)
		{
			runner.StopAll();
		}
	}

	/// <summary>Common keys: "time" (seconds, default 1), "delay", "easetype", "oncomplete".</summary>
	private static void start(GameObject target, iTweenRunner.Kind kind, Hashtable args)
	{
		iTweenRunner runner = target.GetComponent<iTweenRunner>();
		if (runner == null)
		{
			runner = target.AddComponent<iTweenRunner>();
		}
		runner.Add(kind, args);
	}
}
