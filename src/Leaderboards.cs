/*
 * Signs the local player in to Google Play Games and reports level times to its leaderboards. On
 * start it sets up the platform with an email request, activates it and begins sign-in. After a
 * successful sign-in, every level time saved in PlayerPrefs is turned into milliseconds and sent
 * to that level's board. OnShowLeaderBoard opens the leaderboard screen, or starts sign-in again
 * when nobody is signed in. OnAddScoreToLeaderboard posts one score to the total board or to a
 * level board.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[DisallowMultipleComponent]
public class Leaderboards : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake. Any later copy destroys itself, so one instance lives across scene
    /// loads.
    /// </summary>
    public static Leaderboards Instance;

    private string totalLevelID = "YOUR_TOTAL_LEADERBOARD_ID";

    /// <summary>
    /// Indexed by zero-based level number. Entry i matches the PlayerPrefs key "level" + (i+1).
    /// </summary>
    private string[] levelIds = {
        "YOUR_LEVEL_1_LEADERBOARD_ID",
        "YOUR_LEVEL_2_LEADERBOARD_ID",
        "YOUR_LEVEL_3_LEADERBOARD_ID",
        "YOUR_LEVEL_4_LEADERBOARD_ID",
        "YOUR_LEVEL_5_LEADERBOARD_ID",
        "YOUR_LEVEL_6_LEADERBOARD_ID",
        "YOUR_LEVEL_7_LEADERBOARD_ID",
        "YOUR_LEVEL_8_LEADERBOARD_ID",
        "YOUR_LEVEL_9_LEADERBOARD_ID",
        "YOUR_LEVEL_10_LEADERBOARD_ID",
    };
    private static Action fb;
    private static Action<bool> fc;

    void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }

	void Start () {
        // Create client configuration
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .RequestEmail()
        .Build();

        // Enable debugging output
        PlayGamesPlatform.InitializeInstance(config);
        // The configuration has to reach InitializeInstance before Activate, which installs Play
        // Games as Social.Active. The cast of Social.Active to PlayGamesPlatform in
        // OnShowLeaderBoard relies on this.
        PlayGamesPlatform.DebugLogEnabled = true;
        // Initialize and activate the platform
        PlayGamesPlatform.Activate();

        LogIn();
    }
	
	// Update is called once per frame
	void Update () {
		
	}
   
    public void LogIn()
    {
        // Sign-in is asynchronous, and the callback runs once it finishes.
        Social.localUser.Authenticate((bool success) =>
        {

            if (success)
            {
                Debug.Log("Login Sucess");
                for (int i = 0; i < levelIds.Length; i++) {
                    if (PlayerPrefs.HasKey("level" + (i+1))) {
                        // The saved float is scaled by 1000 and truncated. For example, 12.3456
                        // becomes 12345 and is reported to levelIds[i].
                        OnAddScoreToLeaderboard((int) (PlayerPrefs.GetFloat("level" + (i+1)) * 1000), i);
                    }
                }
            }
            else
            {
                Debug.Log("Login failed");
            }
        });
    }

    public void OnShowLeaderBoard()
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("LEADERBOARD");
            
            Debug.Log(
                "Local user's email is " +
                ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).Email);
    
            // Run some code on the main thread to display the Email.
            PlayGamesHelperObject.RunOnGameThread(() =>
                {
                    Debug.Log(
                        "Local user's email is " +
                        ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).Email);
                });

            Debug.Log("LEADERBOARD");
            ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI();
        }
        else
        {
          // The leaderboard UI is not opened in this call, even if the new sign-in succeeds.
          LogIn();
        }
    }

    /// <summary>
    /// A level of -1 (the default) means the total board, and 0 to 9 picks a level board. Any other
    /// index throws when levelIds is indexed.
    /// </summary>
    public void OnAddScoreToLeaderboard(int scoreMillis, int level = -1)
    {
        // When nobody is signed in, the score is dropped and not queued.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(scoreMillis, level == -1 ? totalLevelID : levelIds[level], (bool success) => {
                if (success)
                {
                    Debug.Log("Update Score Success");
                }
                else
                {
                    Debug.Log("Update Score Fail");
                }
            });
        }

    }
}
