/*
 * Handles menu and in-game button actions. Each action name passed to InvokeAction is checked
 * against a switch, and LevelSelector, Leaderboards, the purchase manager and AudioController do
 * the work. Volume and input settings are loaded from PlayerPrefs on Awake and saved whenever they
 * change. Scene changes go through LaunchSceneWithDelay, which locks input, plays the fade and
 * then hands the music fade to the persistent AudioController before loading. Sharing captures a
 * screenshot, polls until the file appears, then passes it to NativeShare.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using Slider = UnityEngine.UI.Slider;

[DisallowMultipleComponent]
public class MenuController : MonoBehaviour
{
    private bool blockControls;
    private bool buttonBeingPressed;
    
    private bool settings;
    private bool credits;

    /// <summary>
    /// True means joystick input and false means touch. The value is saved in PlayerPrefs as 1 or
    /// 0.
    /// </summary>
    private bool controls = true;
    
    private float audioVolume = 0.5f;
    private float sfxVolume = 0.5f;
    public string ScreenshotName = "snakeScout.png";

    [SerializeField] private Slider audioSlider;
    [SerializeField] private Slider sfxSlider;
    
    [SerializeField] private TextMeshProUGUI controlsButtonText;

    void Awake()
    {
        Application.targetFrameRate = 60;

        if (PlayerPrefs.HasKey("audioVolume"))
        {
            audioVolume = PlayerPrefs.GetFloat("audioVolume");
        }

        if (PlayerPrefs.HasKey("sfxVolume"))
        {
            sfxVolume = PlayerPrefs.GetFloat("sfxVolume");
        }

        if (PlayerPrefs.HasKey("controls"))
        {
            controls = PlayerPrefs.GetInt("controls") == 1;
        }

        UpdateControlsButtonText();

        // Scenes without both sliders skip loading the saved volumes into the audio here.
        if (sfxSlider != null && audioSlider != null)
        {
            UpdateAudioGUI();
            UpdateAudioVolumes();
            UpdateSfxVolumes();
        }
    }

    public void InvokeAction(string action)
    {
        // Presses are ignored while the previous button's punch animation runs, which takes about
        // 0.4 s.
        if (buttonBeingPressed) return;

        var current = EventSystem.current.currentSelectedGameObject;
        if (current != null)
        {
            current.transform.DOKill(false);
            current.transform.localScale = Vector3.one;
            // SetUpdate(true) lets the punch and its reset of buttonBeingPressed run while the
            // game is paused.
            current.transform.DOPunchScale(Vector3.one * 0.25f, 0.4f, 0, 0f).SetUpdate(true).OnComplete(() =>
                { buttonBeingPressed = false; });
            buttonBeingPressed = true;

            AudioController.Instance.PlayButtonClickSoundEffect();
        }

        // Once a scene load has started, later actions still animate and click but do nothing. The
        // lock lasts until the scene is replaced.
        if (blockControls) return;

        switch (action)
        {
            case "Restart":
                StartCoroutine(LaunchSceneWithDelay(SceneManager.GetActiveScene().buildIndex));
                break;
            case "Play":
                // Level i loads build index i + 1, since index 0 is the menu.
                StartCoroutine(LaunchSceneWithDelay(1 + LevelSelector.Instance.selectedId));
                SessionManager.Instance.lastLevelPlayed = LevelSelector.Instance.selectedId;
                break;
            case "Menu":
                StartCoroutine(LaunchSceneWithDelay(0));
                break;
            case "Leaderboards":
                LevelSelector.Instance.UpdateTotalLevel();
                Leaderboards.Instance.OnShowLeaderBoard();
                break;
            case "Exit":
                Application.Quit();
                break;
            case "LevelSelectNext":
                LevelSelector.Instance.ChangeSelection(1);
                break;
            case "LevelSelectPrevious":
                LevelSelector.Instance.ChangeSelection(-1);
                break;
            case "Settings":
                // Settings and credits exclude each other. Opening one clears the other's flag so
                // the next press of either toggles correctly.
                settings = !settings;
                credits = false;
                LevelSelector.Instance.ToggleSettings(settings);
                break;
            case "Credits":
                credits = !credits;
                settings = false;
                LevelSelector.Instance.ToggleCredits(credits);
                break;
            case "ToggleControls":
                controls = !controls;
                PlayerPrefs.SetInt("controls", controls ? 1 : 0);
                UpdateControlsButtonText();
                break;
            case "Share":
                ShareScreenshotWithText("If you can beat my high score in SnakeScout, I'll buy you dinner. https://play.google.com/store/apps/details?id=com.snakescoutv1");
                break;
            case "Purchase":
                Debug.Log("PURHCASE CALL " + (IAPManager.Instance != null) + " ");
                IAPManager.Instance.BuyProductID("com.map.package");
                break;
        }
    }

    private void UpdateControlsButtonText()
    {
        if (controlsButtonText != null)
        {
            controlsButtonText.GetComponentInChildren<TextMeshProUGUI>().text = "Input: " + (controls ? "Joystick" : "Touch");
        }
    }

    private IEnumerator LaunchSceneWithDelay(int scene)
    {
        blockControls = true;

        // This wait lets the button punch finish before the fade starts.
        yield return new WaitForSecondsRealtime(0.4f);

        if (FadeOut.Instance != null)
        {
            FadeOut.Instance.Fade();

            yield return new WaitForSecondsRealtime(0.6f);
        }

        if (scene != 0)
        {
            // Called just before loading. The fade coroutine runs on the persistent
            // AudioController, so it outlives this scene, and after 0.3 s it switches to track
            // scene - 1.
            AudioController.Instance.MuteAudioSource(0.3f, scene - 1);
        }

        SceneManager.LoadScene(scene);
    }

    public void UpdateAudioVolumes()
    {
        if (audioSlider != null)
        {
            audioVolume = audioSlider.normalizedValue;
        }

        PlayerPrefs.SetFloat("audioVolume", audioVolume);
        // A power curve gives finer control at low volumes. A slider value of 0.5 gives 0.5^2.7 ≈
        // 0.154.
        AudioController.Instance.SetBackgroundMusicVolume(Mathf.Pow(audioVolume, 2.7f));
    }

    public void UpdateSfxVolumes()
    {
        // Unlike UpdateAudioVolumes, this requires sfxSlider to be assigned.
        sfxVolume = sfxSlider.normalizedValue;
        PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
        AudioController.Instance.SetSoundEffectsVolume(Mathf.Pow(sfxVolume, 2.7f));
    }

    private void UpdateAudioGUI()
    {
        sfxSlider.normalizedValue = sfxVolume;
        audioSlider.normalizedValue = audioVolume;
    }
    
    public void ShareScreenshotWithText(string text) {     
        string screenShotPath = Path.Combine( Application.persistentDataPath, ScreenshotName );
        // An old screenshot is deleted first so the polling below waits for the new capture, not a
        // stale file.
        if (File.Exists( screenShotPath ))
            File.Delete( screenShotPath );
 
        ScreenCapture.CaptureScreenshot(ScreenshotName);
        
        StartCoroutine(delayedShare( screenShotPath, text ));
    }
        
    IEnumerator delayedShare( string screenShotPath, string text )
    {
        // The capture is written later, not during this call, so the coroutine polls every 0.05 s
        // until the file exists.
        while (!File.Exists( screenShotPath ))
            yield return new WaitForSeconds( 0.05f );
 
        NativeShare.Share( text, screenShotPath, null, "Check out Snake Scout!", "image/png", true, "" );
    }

    #region DEBUG

    [ExecuteInEditMode]
    [Button]
    public void WipePlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    #endregion
}
