using UnityEngine;
using System.Collections.Generic;

public class WorldQueries
{
    /// <summary>
    /// Searches every object of type T in the scene, so the cost grows with object count. Uses 3D
    /// distance, with range inclusive.
    /// </summary>
    public static List<T> GetAllOnbjectsInRangeOf<T>(Vector3 worldPosition, float range) where T : MonoBehaviour
    {
        T[] objectsInScene = Object.FindObjectsOfType<T>();

        List<T> objectsInArea = new List<T>();

        foreach(T item in objectsInScene)
        {
            if((item.transform.position - worldPosition).magnitude <= range)
                objectsInArea.Add(item);
        }

        return objectsInArea;
    }

    /// <summary>
    /// Flat XZ test: the target must be within maxRange, in the front half (under 90°), and no
    /// farther than maxDistanceFromLine from the center line. For example, a target 10 away at 30°
    /// off is 10 × sin 30° = 5 from the line.
    /// </summary>
    public static bool IsTargetInDistanceFromLine(Transform target, float maxDistanceFromLine, float maxRange, Vector3 startPosition, float rotationY)
    {
        Vector3 targetPositionFlat = target.position - startPosition;
        targetPositionFlat.y = 0;

        if(targetPositionFlat.magnitude < maxRange)
        {
            // Within range.
            // Is target in front of my angle?

            float centerToCharacter = GetRotationYFromDirection(targetPositionFlat);
            float angleDistBetweenCenterToCharacter = Mathf.Abs(Mathf.DeltaAngle(centerToCharacter, rotationY));

            if(angleDistBetweenCenterToCharacter < 90f)
            {
                // Good.
                // Now find out how far away the character is from the center line.

                // Imagine a triangle where the right angle is between the center line and the straight line from character to center.
                // SOH. Hypotenuse is the direction vector length, which is the distance between my character and the targeted character.
                // The opposite is the distance between the center line and the targeted character.

                float oppositeDist = targetPositionFlat.magnitude * Mathf.Sin(angleDistBetweenCenterToCharacter * Mathf.Deg2Rad);

                if(oppositeDist <= maxDistanceFromLine)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Pitch in [0, 360), where upward directions wrap near 360. For example, 45° up gives −45 +
    /// 360 = 315.
    /// </summary>
    public static float GetRotationXFromDirection(Vector3 direction)
    {
        float distXZ = Mathf.Sqrt(direction.x*direction.x + direction.z*direction.z);
        float rotX = -Mathf.Atan2(direction.y, distXZ) * Mathf.Rad2Deg;

        if(rotX < 0f)
            rotX += 360f;

        return rotX;
    }

    /// <summary>
    /// Yaw in [0, 360), with 0 along +z and 90 along +x.
    /// </summary>
    public static float GetRotationYFromDirection(float directionX, float directionZ)
    {
        float rotY = Mathf.Atan2(directionX, directionZ) * Mathf.Rad2Deg;

        if(rotY < 0f)
            rotY += 360f;

        return rotY;
    }

    /// <summary>
    /// Inverse of the yaw functions: a unit vector in the XZ plane with y = 0.
    /// </summary>
    public static Vector3 GetDirectionFromYRotation(float rotationY)
    {
        float radY = rotationY * Mathf.Deg2Rad;

        return new Vector3(Mathf.Sin(radY), 0, Mathf.Cos(radY));
    }

    public static float GetRotationYFromDirection(Vector3 direction)
    {
        return GetRotationYFromDirection(direction.x, direction.z);
    }
}
