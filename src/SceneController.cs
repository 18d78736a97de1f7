/*
 * Empty abstract MonoBehaviour base for scene controller components.
 */
using UnityEngine;

public abstract class SceneController : MonoBehaviour
{
}
