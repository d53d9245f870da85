/*
 * Inspector helpers that spawn one pooled block of the chosen type at testLocation, under this
 * object or at the scene root.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ObjectPoolTester : MonoBehaviour {
    public WorldObjects.BlockType blockType;
    public Vector3 testLocation;

    public void SpawnObjectHere() {
        WorldObjects.Instance.Instantiate(blockType, testLocation, transform);
    }

    public void SpawnObject() {
        WorldObjects.Instance.Instantiate(blockType, testLocation);
    }
}
