using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
/// <summary>
/// GameManager class. Singleton class that holds information about game state.
/// </summary>
[DisallowMultipleComponent]
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [SerializeField]
    private GameObject gameoverScreen;
    [SerializeField]
    private TextMeshProUGUI scoreUI;

    private readonly string[] _lostGameStrings = { "time's up", "enemy hit", "tail hit" };

    public bool gameRunning = true;


    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Function that is called to announce end of game
    /// </summary>
    /// <param name="reason">LostGameReason enum which informs why the game ended.</param>
    public void LoseGame(LostGameReason reason)
    {
        if (!gameRunning) return;

        gameRunning = false;

        gameoverScreen.SetActive(true);

        Time.timeScale = 0;

        if (Leaderboards.Instance != null)
        {
            Leaderboards.Instance.OnAddScoreToLeaderboard( (int)(Timer.Instance.TotalTime() *1000), SessionManager.Instance.lastLevelPlayed);
        }

        // Moved logic to AudioController as it got too much audio clip data in the GameManager.
        if (reason == LostGameReason.ENEMY_COLLISION)
        {
            AudioController.Instance.PlayLostEnemyHit();
        }

        if (reason == LostGameReason.SELF_COLLISION)
        {
            AudioController.Instance.PlayLostSelfHit();
        }

        if (reason == LostGameReason.TIMEOUT)
        {
            AudioController.Instance.PlayLostTimeOut();
        }

                

        scoreUI.text = "Score: " + Timer.Instance.TotalTime().FormatTimeLong();

        if (PlayerPrefs.HasKey(LevelName()))
        {
            Debug.Log("highscore " + PlayerPrefs.GetFloat(LevelName()));
        }
        else
        {
            Debug.Log("no highscore");
        }

        if (!PlayerPrefs.HasKey(LevelName()) || PlayerPrefs.GetFloat(LevelName()) < Timer.Instance.TotalTime())
        {
            PlayerPrefs.SetFloat(LevelName(), Timer.Instance.TotalTime());
            scoreUI.text += "\nNEW HIGHSCORE";
        }

    }
    public string LevelName()
    {
        return SceneManager.GetActiveScene().name;
    }

    #region Enums

    /// <summary>
    /// Reason why game ended
    /// </summary>
    public enum LostGameReason
    {
        TIMEOUT,
        ENEMY_COLLISION,
        SELF_COLLISION
    }



    #endregion
}
