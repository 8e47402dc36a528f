using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens its own object (or the Camera or Light on it) through iTween with the settings of an
/// ITweenHash. A new tween of the same kind replaces one still running, and a replaced or stopped
/// tween never calls its onComplete.
/// </summary>
public class ITweenMover : MonoBehaviour
{
	/// <summary>
	/// On a UI object (one with a RectTransform) the position is its anchoredPosition.
	/// </summary>
	public void MoveTo(Vector3 position, ITweenHash tweenHash, Action onComplete = null)
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		if (rectTransform != null)
		{
			anchoredPositionTo(rectTransform, new Vector2(position.x, position.y), tweenHash, onComplete);
			return;
		}
		Hashtable args = createArgs(tweenHash, onComplete);
		args["position"] = position;
		args["islocal"] = tweenHash.IsLocal;
		iTween.MoveTo(gameObject, args);
	}

	/// <summary>
	/// Follows the points in order, starting from where the object is.
	/// </summary>
	public void MoveTo(Vector3[] path, ITweenHash tweenHash, Action onComplete)
	{
		Hashtable args = createArgs(tweenHash, onComplete);
		args["path"] = path;
		args["islocal"] = tweenHash.IsLocal;
		iTween.MoveTo(gameObject, args);
	}

	public void RotateTo(Vector3 eulerAngles, ITweenHash tweenHash, Action onComplete = null)
	{
		Hashtable args = createArgs(tweenHash, onComplete);
		args["rotation"] = eulerAngles;
		args["islocal"] = tweenHash.IsLocal;
		iTween.RotateTo(gameObject, args);
	}

	public void ScaleTo(Vector3 scale, ITweenHash tweenHash, Action onComplete)
	{
		Hashtable args = createArgs(tweenHash, onComplete);
		args["scale"] = scale;
		iTween.ScaleTo(gameObject, args);
	}

	public void AnchoredPositionTo(Vector2 anchoredPosition, ITweenHash tweenHash)
	{
		anchoredPositionTo(GetComponent<RectTransform>(), anchoredPosition, tweenHash, null);
	}

	public void FieldOfViewTo(float fieldOfView, ITweenHash tweenHash)
	{
		Camera tweenedCamera = GetComponent<Camera>();
		valueTo("fieldofview", tweenedCamera.fieldOfView, fieldOfView, (Action<float>)(value => tweenedCamera.fieldOfView = value), tweenHash, null);
	}

	public void LightIntensityTo(float intensity, ITweenHash tweenHash)
	{
		Light tweenedLight = GetComponent<Light>();
		valueTo("lightintensity", tweenedLight.intensity, intensity, (Action<float>)(value => tweenedLight.intensity = value), tweenHash, null);
	}

	public void LightShadowStrengthTo(float shadowStrength, ITweenHash tweenHash)
	{
		Light tweenedLight = GetComponent<Light>();
		valueTo("shadowstrength", tweenedLight.shadowStrength, shadowStrength, (Action<float>)(value => tweenedLight.shadowStrength = value), tweenHash, null);
	}

	public void StopAllTweens()
	{
		iTween.Stop(gameObject);
	}

	private void anchoredPositionTo(RectTransform rectTransform, Vector2 anchoredPosition, ITweenHash tweenHash, Action onComplete)
	{
		valueTo("anchoredposition", rectTransform.anchoredPosition, anchoredPosition, (Action<Vector2>)(value => rectTransform.anchoredPosition = value), tweenHash, onComplete);
	}

	private void valueTo(string name, object from, object to, Delegate onUpdate, ITweenHash tweenHash, Action onComplete)
	{
		Hashtable args = createArgs(tweenHash, onComplete);
		args["name"] = name;
		args["from"] = from;
		args["to"] = to;
		args["onupdate"] = onUpdate;
		iTween.ValueTo(gameObject, args);
	}

	private static Hashtable createArgs(ITweenHash tweenHash, Action onComplete)
	{
		Hashtable args = new Hashtable();
		args["time"] = tweenHash.TimeToTravel;
		args["delay"] = tweenHash.Delay;
		args["easetype"] = tweenHash.EaseType;
		args["oncomplete"] = onComplete;
		return args;
	}
}
