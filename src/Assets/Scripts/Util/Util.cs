/*
 * Static math helpers: one turns a heading in degrees into a flat XZ vector, the other gives the
 * smaller gap between two angles.
 */
using UnityEngine;

public class Util
{
    /// <summary>
    /// 0 degrees gives (0, 0, force) and 90 gives (force, 0, 0).
    /// </summary>
    public static Vector3 GetForceByAngles(float angles = 0, float force = 0)
    {
        float arc = angles * Mathf.Deg2Rad;
        float x = force * Mathf.Sin(arc);
        float z = force * Mathf.Cos(arc);
        return new Vector3(x, 0, z);
    }

    /// <summary>
    /// For 350 and 10 the raw gap is 340, which folds to 20.
    /// </summary>
    public static float GetMinAngleByAngles(float angleA, float angleB)
    {
        float angle = Mathf.Abs(angleA - angleB);
        if (angle > 180f)
        {
            return 360f - angle;
        }

        return angle;
    }
}
