/*
 * Counts a game timer down while the game runs and time isn't paused, shows it as mm:ss, and
 * reports a timeout to GameManager once it falls below zero. In the last 11 seconds or so, beeps
 * and scale pops mark the countdown and come more often as it nears zero. AddTime extends the
 * remaining time and tracks the bonus total. TotalTime reports the time counted while running.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class Timer : MonoBehaviour
{
    public static Timer Instance;
    
    [SerializeField]
    private float timeLeft = 30f;

    [SerializeField]
    private float totalBonus = 0;
    [SerializeField]
    private float totalTime = 0;

    [SerializeField]
    private TextMeshProUGUI textMesh;

    private float lastTimerValue;
    
    private int lastSeconds;
    private int lastMinutes;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            textMesh = GetComponent<TextMeshProUGUI>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (Time.timeScale > 0 && GameManager.Instance.gameRunning)
        {
            if (timeLeft <= 11.1f)
            {
                int hundredthsBefore = (int) ((timeLeft - (int) timeLeft) * 100f);
                int hundredthsAfter = (int) (((timeLeft - Time.deltaTime)-(int) (timeLeft-Time.deltaTime))*100);
             
                // A beep fires when this frame crosses a whole second. Below 6.1 seconds it also
                // fires at each half second, and below 3.1 seconds at the quarter points too,
                // giving four beeps a second. For example, timeLeft 5.52 with deltaTime 0.03 moves
                // the hundredths from 52 to 49, crossing .50.
                if ((int) timeLeft > (int) (timeLeft - Time.deltaTime)  ||
                        (timeLeft <= 6.1f  && hundredthsBefore>50&&hundredthsAfter<=50)||
                    (timeLeft <= 3.1f  && ((hundredthsBefore>25 && hundredthsAfter<=25) ||
                                            (hundredthsBefore>75 && hundredthsAfter<=75))) )
                {
                    transform.DOPop();
                    AudioController.Instance.PlayCountdownBeepEffect();
                }
            }
            timeLeft -= Time.deltaTime;
            totalTime += Time.deltaTime;
            if (SessionManager.Instance != null && SessionManager.Instance.ScreenshotMode)
            {
                textMesh.text = string.Empty;
            }
            else
            {
                textMesh.text = timeLeft.FormatTime();
            }

            // The text turns red below 6 seconds.
            textMesh.color = timeLeft < 6 ? Color.red : Color.white;
            lastTimerValue = timeLeft;
            if (timeLeft < 0)
            {
                // This runs on every frame where timeLeft is negative and gameRunning is still
                // true.
                GameManager.Instance.LoseGame(GameManager.LostGameReason.TIMEOUT);
            }
        }
    }

    public void AddTime(float time)
    {
        timeLeft += time;
        // totalBonus records only added time; timeLeft itself is not capped.
        totalBonus += time;
        transform.DOPop();
    }

    public float TotalTime()
    {
        return totalTime;
    }
}
