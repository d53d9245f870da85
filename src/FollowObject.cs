/*
 * Keeps this object at the spacing it had from follow in Awake, stored as follow minus self and
 * reapplied every frame.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class FollowObject : MonoBehaviour
{
    public GameObject follow;
    [SerializeField] private Vector3 offset;

    private void Awake()
    {
        if (follow != null)
        {
            offset = follow.transform.position - transform.position;
        }
    }

    private void Update()
    {
        if (follow != null)
        {
            transform.position = follow.transform.position - offset;
        }
    }
}
