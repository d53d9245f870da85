/*
 * In Awake, gives a cloud a random mesh from cloudMeshes and a random yaw. The mesh at index 2
 * also halves the object's scale.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class RandomCloudFloating : MonoBehaviour
{
    [SerializeField] private Mesh[] cloudMeshes;
    
    private void Awake()
    {
        if (cloudMeshes.Length > 0)
        {
            int meshIndex = UnityEngine.Random.Range(0, cloudMeshes.Length);
            GetComponent<MeshFilter>().mesh = cloudMeshes[meshIndex];
            if (meshIndex == 2)
            {
                transform.localScale = Vector3.one * 0.5f;
            }
        }

        transform.rotation = Quaternion.Euler(0,UnityEngine.Random.Range(0, 360),0);
    }
}
