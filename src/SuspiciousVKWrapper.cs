/*
 * Unity component that only stores one public, inspector-editable string field.
 */
using UnityEngine;

public class SuspiciousVKWrapper: MonoBehaviour
{
    public string link = "http://onelink.to/oligarch";
}
