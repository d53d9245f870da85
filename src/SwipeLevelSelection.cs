/*
 * Turns a horizontal swipe of the first touch into a one-step change of level selection.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class SwipeLevelSelection : MonoBehaviour
{
    private Vector2 touchInit = new Vector2();
    
    
    [SerializeField]
    private float thresholdDistance = 0.1f;

    private void Update()
    { 
        if (Input.touchCount > 0 
            && Input.touches[0].phase == TouchPhase.Began)
        {
            touchInit = Input.touches[0].position; 
        }
        else if (Input.touchCount > 0
            && Input.touches[0].phase == TouchPhase.Ended)
        {
            // The swipe counts only if its horizontal travel is more than thresholdDistance of the
            // screen width; with 0.1 on a 1080-pixel-wide screen, that is 108 pixels.
            if (Mathf.Abs(Input.touches[0].position.x - touchInit.x) >
                Screen.width * thresholdDistance)
            {
                // A swipe to the right gives -1 and a swipe to the left gives +1.
                LevelSelector.Instance.ChangeSelection(
                    (int) (-Mathf.Sign(Input.touches[0].position.x - touchInit.x)));
            }
        }
    }
    
    
    
}
