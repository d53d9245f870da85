/*
 * Drives the level-select menu. It keeps the selected index, each level's locked or unlocked
 * state, and the panels for settings and credits. ChangeSelection refreshes the name, best score,
 * buttons and preview shader for the selected level. Purchase callbacks unlock levels and save a
 * flag in PlayerPrefs that Awake reads on later runs. The best time of each level is stored in
 * PlayerPrefs under its scene name, and UpdateTotalLevel sums these times and sends them to
 * Leaderboards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
public class LevelSelector : MonoBehaviour
{
    public static LevelSelector Instance;

    public int selectedId;
    
    [SerializeField] private Image levelPreview;
    [SerializeField] private Texture[] levelPreviewTextures;
    
    [SerializeField] private string[] levelNames;

    [SerializeField] private TextMeshProUGUI displayName;
    [SerializeField] private TextMeshProUGUI displayScore;

    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject purchaseButton;

    [SerializeField] private GameObject creditsScreen;
    [SerializeField] private GameObject settingsScreen;

    [SerializeField] private GameObject levelSelectionView;

    [SerializeField] private GameObject nextButton;
    [SerializeField] private GameObject previousButton;

    /// <summary>
    /// Must have at least as many entries as levelNames. Entries below 10 keep their inspector
    /// values.
    /// </summary>
    [SerializeField] private bool[] available;

    private void Awake()
    {
        Time.timeScale = 1;
        
        for (int i = 10; i < levelNames.Length; i++)
        {
            // Levels from index 10 on are unlocked only if the saved package flag equals 1.
            available[i] = PlayerPrefs.HasKey("package") && PlayerPrefs.GetInt("package") == 1;
        }
    }

    private void Start()
    {
        if (Instance == null)
        {
            // Instance is claimed in Start, not Awake, so other scripts must not read it before
            // the first frame.
            Instance = this;
            if (SessionManager.Instance != null)
            {
                // lastLevelPlayed starts at -1, which ChangeSelection(0) clamps to 0. This returns
                // the menu to the last level the player chose.
                selectedId = SessionManager.Instance.lastLevelPlayed;
                // Clearing the flag makes the next level load run the loading pass in
                // CountdownText.
                SessionManager.Instance.levelPlayed = false;
            }

            ChangeSelection(0);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        
        UpdateTotalLevel();
    }

    public void ChangeSelection(int direction)
    {
        // Clamping keeps the index in range. For example, -1 becomes 0, and going past the last
        // level stays on it.
        selectedId = Mathf.Clamp(selectedId + direction, 0, levelNames.Length - 1);
        previousButton.SetActive(selectedId != 0);
        nextButton.SetActive(selectedId != levelNames.Length - 1);

        displayName.text = levelNames[selectedId];
        displayName.transform.DOPop();

        // Level i lives at build index i + 1, since scene 0 is this menu. The third path segment
        // without its extension is used as the key, so "Assets/Scenes/Forest.unity" gives
        // "Forest".
        var scene = SceneUtility.GetScenePathByBuildIndex(selectedId + 1).Split('/')[2].Split('.')[0];

        if (PlayerPrefs.HasKey(scene))
        {
            displayScore.text = CustomStaticExtensions.FormatTimeLong(PlayerPrefs.GetFloat(scene));
        }
        else
        {
            displayScore.text = "000000";
        }

        displayScore.transform.DOPop();

        playButton.SetActive(available[selectedId]);
        purchaseButton.SetActive(!available[selectedId]);
        
        playButton.transform.DOPop();
        purchaseButton.transform.DOPop();

        var iap = purchaseButton.GetComponentInChildren<IAPButton>();
        iap.productId = "com.map.package";

        // The new preview is loaded as the transition target, the slider wipes from 0 to 1 over
        // 0.4 s, and the image then becomes the current texture, ready for the next change.
        levelPreview.material.SetTexture("_TransitionTexture", levelPreviewTextures[selectedId]);
        
        levelPreview.material.SetFloat("_TransitionSlider", 0);

        levelPreview.material.DOFloat(1, "_TransitionSlider", 0.4f).OnComplete(() =>
        {
            levelPreview.material.SetTexture("_CurrentTexture", levelPreviewTextures[selectedId]);
        });

        // Unlocked levels tween to 1, locked ones to 0.
        levelPreview.material.DOFloat(available[selectedId] ? 1 : 0, "_GrayScaleSlider", 0.4f);
    }

    public void Failure(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("FAILURE: " + reason);
        
        // A duplicate transaction means the product is already owned, so it is granted again.
        if (reason == PurchaseFailureReason.DuplicateTransaction)
        {
            Fulfill(product);
        }
    }
    
    public void Fulfill(Product product)
    {
        Debug.Log("FULLFILL: " + product);
        
        if (product != null)
        {
            Debug.Log("!" + product.definition.id + "!");
            switch (product.definition.id)
            {
                case "com.map.package":
                {
                    // Unlocks every level from index 1 onward. Index 0 keeps its existing state.
                    for (int i = 1; i < available.Length; i++)
                        available[i] = true;
                    
                    PlayerPrefs.SetInt("package", 1);
                    
                    // Refreshes the buttons and preview after a frame ends rather than inside the
                    // purchase callback.
                    StartCoroutine(ChangeSelectionNextFrame(0));
                    break;
                }
            }
        }
    }

    private IEnumerator ChangeSelectionNextFrame(int change)
    {
        yield return new WaitForEndOfFrame();
        ChangeSelection(change);
    }
    
    public void ToggleSettings(bool settings)
    {
        if (settings)
        {
            FadeCanvasGroup(settingsScreen, true);
            FadeCanvasGroup(levelSelectionView, false);
            FadeCanvasGroup(creditsScreen, false);
        }
        else
        {
            FadeCanvasGroup(settingsScreen, false);
            FadeCanvasGroup(levelSelectionView, true);
            ChangeSelection(0);
        }
    }
    
    public void ToggleCredits(bool credits)
    {
        if (credits)
        {
            FadeCanvasGroup(creditsScreen, true);
            FadeCanvasGroup(levelSelectionView, false);
            FadeCanvasGroup(settingsScreen, false);
        }
        else
        {
            FadeCanvasGroup(creditsScreen, false);
            FadeCanvasGroup(levelSelectionView, true);
            ChangeSelection(0);
        }
    }

    /// <summary>
    /// Fading in activates the group and tweens its alpha from 0 to 1. Fading out tweens from 1 to
    /// 0 and only deactivates the group when the tween finishes.
    /// </summary>
    private void FadeCanvasGroup(GameObject canvasGroup, bool fadeIn, float time = 0.2f)
    {
        if (fadeIn)
        {
            canvasGroup.SetActive(true);
            canvasGroup.GetComponent<CanvasGroup>().alpha = 0;
            canvasGroup.GetComponent<CanvasGroup>().DOFade(1, time);
        }
        else
        {
            canvasGroup.GetComponent<CanvasGroup>().alpha = 1;
            canvasGroup.GetComponent<CanvasGroup>().DOFade(0, time).OnComplete(() =>
            {
                canvasGroup.SetActive(false);
            });
        }
    }
    
    public void UpdateTotalLevel()
    {
        float total = 0;
        
        for (int i = 0; i < levelNames.Length; i++)
        {
            // The same scene-name key as in ChangeSelection. Levels that have no saved time add
            // nothing.
            var scene = SceneUtility.GetScenePathByBuildIndex(i + 1).Split('/')[2].Split('.')[0];

            if (PlayerPrefs.HasKey(scene))
            {
                total += PlayerPrefs.GetFloat(scene);
                Debug.Log("Score " + PlayerPrefs.GetFloat(scene));
            }
        }

        // The sum is scaled to an int for the leaderboard. A total of 12.3456 becomes 12345.
        Debug.Log("Total score: " + (int)(total*1000));
        
        Leaderboards.Instance.OnAddScoreToLeaderboard((int)(total*1000));
    }
}
