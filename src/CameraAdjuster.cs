/*
 * Fits every active camera to the device's aspect ratio once, when this object wakes, and then
 * removes only this component.
 */
using UnityEngine;

public class CameraAdjuster : MonoBehaviour
{
    #region Unity lifecycle

    void Awake()
    {
        var cameraHeight = Utils.defaultScreenSize.x * Screen.height / Screen.width / 200f;
        var moneyCameraMultiplier = Utils.defaultScreenSize.x * Screen.height / Screen.width / Utils.defaultScreenSize.y;
        var cameras = FindObjectsOfType<Camera>();
        foreach (var camera in cameras)
        {
            // Money-layer cameras keep their set size, scaled by the screen's height-to-width
            // ratio over defaultScreenSize's; all other cameras share one computed height.
            if (camera.gameObject.layer == LayerMask.NameToLayer("money"))
            {
                camera.orthographicSize = moneyCameraMultiplier * camera.orthographicSize;
            }
            else
            {
                camera.orthographicSize = cameraHeight;
            }
        }

        Destroy(this);
    }

    #endregion
}
