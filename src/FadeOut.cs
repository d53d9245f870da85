/*
 * Keeps one full-screen image per scene and, on request, enables it and tweens it to black over
 * 0.6 s. MenuController waits the same 0.6 s before loading a scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class FadeOut : MonoBehaviour
{
    public static FadeOut Instance;
    
    [SerializeField] private Image image;

    private void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    public void Fade()
    {
        image.enabled = true;
        image.DOColor(Color.black, 0.6f);
    }
}
