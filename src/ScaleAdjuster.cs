/*
 * Scales y by (480·height/width)/artHeight; a 1080×1920 screen gives 853/800.
 */
using UnityEngine;

public class ScaleAdjuster : MonoBehaviour
{
    public float artHeight = 800f;

    private void Awake()
    {
        int height = 480 * Screen.height / Screen.width;
        var scale = transform.localScale;
        transform.localScale = new Vector3(scale.x, scale.y * height / artHeight, scale.z);
    }
}
