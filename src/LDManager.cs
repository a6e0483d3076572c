using UnityEngine;

/// <summary>
/// The scene's leaderboard object: reports the stored "HightScore" to leaderboardID.
/// </summary>
public class LDManager : MonoBehaviour {
	public static LDManager Instance;
	public string leaderboardID;

	void Awake () {
		Instance = this;
	}

	public void RePostScoreMode() {
		Social.ReportScore (PlayerPrefs.GetInt ("HightScore"), leaderboardID, success => {
			Debug.Log ("ReportScore " + leaderboardID + ": " + success);
		});
	}

	public void GC_ReportHighScore() {
		RePostScoreMode ();
		Social.ShowLeaderboardUI ();
	}
}
