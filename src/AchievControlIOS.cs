using UnityEngine;

public class AchievControlIOS : MonoBehaviour {

    [Zenject.Inject] public GlobalStat GlobalStat;

	// Use this for initialization
	void Start () {
	}

	void onProcessAuthent(bool success){

		Debug.Log("IOS social auth status " + success );
		if (success) {

		}

	}

    /// <summary>
    /// Opens the platform leaderboard screen through Unity's Social API; the player should be
    /// authenticated first.
    /// </summary>
    public void OnLider()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Opens the platform achievements screen through the same Social API.
    /// </summary>
    public void OnAchiev()
    {
        Social.ShowAchievementsUI();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
