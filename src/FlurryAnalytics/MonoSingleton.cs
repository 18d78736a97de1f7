using UnityEngine;

namespace FlurryAnalytics
{
	/// \brief This class is a helper class for MonoBehavior children which only allows one to be instantiated per app domain
	/// \brief This discards duplicate instances
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_Instance;
		private static bool s_IsDestroyed = false;
		
		/// <summary>
		/// Returns null once any instance has been destroyed, so calls made during shutdown never
		/// create a fresh object.
		/// </summary>
		public static T Instance {
			get {
				if (s_IsDestroyed) {
					return null;
				}
				
				if (s_Instance == null) {
					// Reuses an instance already in the scene before creating one, which keeps it
					// to a single instance.
					s_Instance = FindObjectOfType(typeof(T)) as T;
					
					if (s_Instance == null) {
						GameObject g = new GameObject(typeof(T).Name);
						// The created object survives scene loads, so the same instance serves the
						// whole run.
						DontDestroyOnLoad(g);
						s_Instance = g.AddComponent(typeof(T)) as T;
					}
				}
				
				return s_Instance;
			}
		}
		
		/// <summary>
		/// Clears the shared reference and marks it destroyed; after this the Instance getter
		/// always returns null.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (s_Instance) {
				Destroy(s_Instance);
			}
			s_Instance = null;
			s_IsDestroyed = true;
		}
	}

}
