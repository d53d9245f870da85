/*
 * Offsets every stored point of this object's AraTrail by a given vector, so an existing trail
 * moves along with a world shift.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class TrailShifter : MonoBehaviour
{
    public Ara.AraTrail trail;
    private void Awake()
    {
        
    }
    private void Start()
    {
        // trail is fetched in Start, so ShiftTrail called before Start uses the inspector value.
        trail = GetComponent<Ara.AraTrail>();
    }

    private void Update()
    {
        
    }

    public void ShiftTrail(Vector3 shift)
    {
        for (int i = 0; i < trail.points.Count; i++)
        {
            // Each point is read, changed and written back through the list indexer.
            Ara.AraTrail.Point p = trail.points[i];
            p.position += shift; 
            trail.points[i] = p;
        } 
    }
}
