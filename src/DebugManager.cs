/*
 * Exposes a singleton of inspector-set debug toggles, animation and speech names, and bool name
 * lists; its Update does nothing.
 */
using UnityEngine;

public class DebugManager : Singleton<DebugManager>
{
  public bool ShowBodyPartSeams;
  public bool HideUI;
  public bool AllowCinematicTimeFreeze;
  public string PlayCommentatorSequence;
  public string UpperZoomInAnimation;
  public string LegsZoomInAnimation;
  public string[] UpperBoolsToSet;
  public string[] LowerBoolsToSet;
  
  void Update()
  {
  }
}
