/*
 * On wake, replaces the Russian words written into a TextMesh with localized strings and turns the
 * Р sign into &, or logs a warning when no TextMesh is attached.
 */
using UnityEngine;

public class LocalizedProfitSetter : MonoBehaviour
{
    void Awake()
    {
        var text = this.GetComponent<TextMesh>();
        if (text)
        {
            var s = text.text;

            s = s.Replace("час", LocalizationManager.GetString("hour"));
            s = s.Replace("вместимость", LocalizationManager.GetString("capacity"));
            s = s.Replace("сек", LocalizationManager.GetString("sec"));
            // Replace is case-sensitive, so only a capital Р becomes &.
            s = s.Replace("Р", "&");
            s = s.Replace("бесплатно", LocalizationManager.GetString("free"));
            text.text = s;
        }
        else
        {
            Debug.LogWarning("#TextSetter no textmesh");
        }
    }

}
