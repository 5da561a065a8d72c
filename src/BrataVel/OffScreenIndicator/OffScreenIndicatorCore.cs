/*
 * Works out where an indicator goes for a world target: the target is projected into screen
 * coordinates, that point is tested against the screen with the camera facing it, and a point that
 * fails is moved onto a rectangle around the screen centre. The result comes with an arrow angle
 * in radians.
 */
using UnityEngine;

namespace BrataVel.OffScreenIndicator
{
    /// <summary>Screen-space math for indicators that point at targets.</summary>
    public class OffScreenIndicatorCore
    {
        public static Vector3 GetScreenPosition(Camera mainCamera, Vector3 targetPosition)
        {
            return mainCamera.WorldToScreenPoint(targetPosition);
        }

        public static bool IsTargetVisible(Vector3 screenPosition)
        {
            return screenPosition.z > 0f
                && screenPosition.x > 0f && screenPosition.x < Screen.width
                && screenPosition.y > 0f && screenPosition.y < Screen.height;
        }

        /// <summary>Clamps an off-screen position to the screen bounds and returns the arrow angle.</summary>
        public static void GetArrowIndicatorPositionAndAngle(ref Vector3 screenPosition, ref float angle, Vector3 screenCentre, Vector3 screenBounds)
        {
            // Working relative to the centre makes the angle and slope describe the direction from
            // the middle of the screen; the centre is added back at the end.
            screenPosition -= screenCentre;

            // targets behind the camera are mirrored
            if (screenPosition.z < 0f)
                screenPosition *= -1f;

            angle = Mathf.Atan2(screenPosition.y, screenPosition.x);
            float slope = Mathf.Tan(angle);

            if (screenPosition.x > 0f)
                screenPosition = new Vector3(screenBounds.x, screenBounds.x * slope, 0f);
            else
                screenPosition = new Vector3(-screenBounds.x, -screenBounds.x * slope, 0f);

            // If the left or right edge hit lands beyond the top or bottom bound, the point is
            // moved to meet that edge instead. For example, bounds (500, 300) with slope 2 first
            // give (500, 1000), then (150, 300).
            if (screenPosition.y > screenBounds.y)
                screenPosition = new Vector3(screenBounds.y / slope, screenBounds.y, 0f);
            else if (screenPosition.y < -screenBounds.y)
                screenPosition = new Vector3(-screenBounds.y / slope, -screenBounds.y, 0f);

            screenPosition += screenCentre;
        }
    }
}
