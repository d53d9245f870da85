/*
 * Runs at the start of a level scene in one of two modes, chosen by SessionManager.levelPlayed. On
 * the first entry after level selection, it runs the level at normal speed with the player's
 * collisions off and the snake sped up, shows a loading label, and reloads the same scene after
 * LOADING_TIME real seconds. Otherwise it pauses time, fades the screen in, and counts 3, 2, 1, GO
 * on tweens that ignore the time scale, then starts the level's music and unpauses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class CountdownText : MonoBehaviour
{
    /// <summary>
    /// Also read by LoadingBarFiller, so the bar's fill rate tracks this delay.
    /// </summary>
    public static float LOADING_TIME = 8f;
    
    [SerializeField] private GameObject countdownHost;
    [SerializeField] private Image fade;

    [SerializeField] private GameObject loadingText;

    private TextMeshProUGUI text;
    private int left = 3;

    private void Awake()
    {
        // Time stays frozen during the countdown. Its tweens use SetUpdate(true) so they still
        // advance.
        Time.timeScale = 0;
        fade.enabled = true;

        if (SessionManager.Instance != null && SessionManager.Instance.levelPlayed == false)
        {
            Time.timeScale = 1.0f;
            loadingText.SetActive(true);
            WorldObjects.Instance.LoadingInstance = true;
            
            // Setting this flag means the reload below takes the countdown branch instead of
            // looping the loading pass.
            SessionManager.Instance.levelPlayed = true;
            
            FindObjectOfType<PlayerController>().ignoreCollision = true;
            FindObjectOfType<PlayerController>().ignoreMovementObstacles = true;
            FindObjectOfType<SnakeMovement>().speed *= 20f;
            FindObjectOfType<PlayerController>().SpawnPopup(FindObjectOfType<PlayerController>().gameObject);
            // A realtime wait, so it counts real seconds whatever the time scale.
            StartCoroutine(LaunchSceneWithDelaySimple(SceneManager.GetActiveScene().buildIndex, LOADING_TIME));
            loadingText.GetComponent<TextMeshProUGUI>().DOColor(Color.white, 1f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            fade.DOColor(Color.clear, 0.6f).SetUpdate(true).OnStepComplete(() => FindObjectOfType<AudioController>().PlayStartingSoundEffect()).SetDelay(1f);

            text = GetComponent<TextMeshProUGUI>();
            // Four loops fire four step callbacks. left goes 3 to 2 to 1 to 0, showing "GO", then
            // to -1, still showing "GO".
            text.DOFade(0, 1f).SetUpdate(true).SetLoops(4).OnStepComplete(() =>
            {
                left--;
                text.text = left + "";
                if (left <= 0)
                    text.text = "GO";
            }).OnComplete(() =>
            {
                FindObjectOfType<MenuController>().UpdateAudioVolumes();
           
                // Build index 1 maps to music track 0, index 2 to track 1, and so on.
                FindObjectOfType<AudioController>().PlayBackgroundMusic(SceneManager.GetActiveScene().buildIndex - 1);
                Destroy(countdownHost);

                Time.timeScale = 1;
                
                if (SessionManager.Instance != null)
                    SessionManager.Instance.levelFullyLoaded = true;
            }).SetDelay(1.6f);
        }
    }

    private IEnumerator LaunchSceneWithDelaySimple(int scene, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        SceneManager.LoadScene(scene);
    }
}
