/*
 * Holds the seconds a pickup adds to the timer.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class Pickup : MonoBehaviour {
    [SerializeField]
    private float timeAdd;

    public float GetTimeAdd() {
        return this.timeAdd;
    }
}
