/*
 * Animates the ghost's face and hair points each frame: every point spins at a fixed rate in
 * degrees per second and is nudged by a random offset on each axis.
 */
using UnityEngine;

public class GhostFace : MonoBehaviour 
{
  public Transform[] FacePoints;
  public Transform[] HairPoints;
  public Vector3 FaceRotationSpeed;
  public Vector3 HairRotationSpeed;
  public MinMaxRange FaceMoveRange;
  public MinMaxRange HairMoveRange;
  
  void Update()
  {
    for (int i = 0; i < FacePoints.Length; ++i)
    {
      FacePoints[i].Rotate(FaceRotationSpeed * Time.deltaTime);
      // Each axis draws its own value from the range every frame, scaled by deltaTime, so the
      // motion is a random walk; a range not centred on zero makes the points drift steadily.
      FacePoints[i].transform.position += new Vector3(FaceMoveRange.GetRandomValue(),
                                                      FaceMoveRange.GetRandomValue(),
                                                      FaceMoveRange.GetRandomValue()) * Time.deltaTime;
    }
    for (int i = 0; i < HairPoints.Length; ++i)
    {
      HairPoints[i].Rotate(HairRotationSpeed * Time.deltaTime);
      HairPoints[i].transform.position += new Vector3(HairMoveRange.GetRandomValue(),
                                                      HairMoveRange.GetRandomValue(),
                                                      HairMoveRange.GetRandomValue()) * Time.deltaTime;
    }
  }
}
