/*
 * Shows a floating text that rises two units and fades out over the given duration, then destroys
 * its own object.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

[DisallowMultipleComponent]
public class PopupText : MonoBehaviour
{
    [SerializeField] private float duration;
    [SerializeField] private TextMeshPro textMesh;
    
    private void Awake()
    {
        // This replaces any serialized reference with the text on this object, so Init must run
        // after Awake.
        textMesh = GetComponent<TextMeshPro>();
    }

    public void Init(string text)
    {
        textMesh.text = text;

        // SetRelative moves it two units above where it starts.
        transform.DOMoveY(2, duration).SetRelative(true);

        textMesh.DOFade(0, duration).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
