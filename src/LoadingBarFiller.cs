/*
 * Fills an Image over real time so it tracks CountdownText's reload delay.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class LoadingBarFiller : MonoBehaviour
{
    float time = 0;
    
    void Awake()
    {
    }

    void Start()
    {
        
    }

    private void Update()
    {
        time += Time.unscaledDeltaTime;
        
        // The fill runs over LOADING_TIME × 1.025 = 8.2 s, so at the 8 s reload it shows about
        // 0.976 and never quite completes.
        GetComponent<Image>().fillAmount = (time/(CountdownText.LOADING_TIME*1.025f));
    }
}
