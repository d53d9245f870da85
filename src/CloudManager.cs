/*
 * Spawns a grid of cloud instances once at startup, drifts them every frame, and wraps any that
 * leave a fixed box back to its other side. Start acts as a singleton guard, and a second manager
 * destroys itself before it spawns anything. Update and ShiftPosition both move every cloud and
 * then call CheckPositionValidity. That method shifts stray clouds by 45 units and re-rolls
 * whether each wrapped cloud is visible. Material and visibility choices are driven by useGrey and
 * enableDisableRandom.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class CloudManager : MonoBehaviour
{
    public static CloudManager Instance = null;

    [SerializeField]
    private GameObject cloudPrefab;
    
    [SerializeField]
    private Material greyCloud;
    
    /// <summary>
    /// 0 keeps the prefab material, 1 gives each cloud a one-in-two chance of greyCloud, and 2
    /// gives every cloud greyCloud. Any other value acts like 0.
    /// </summary>
    [SerializeField]
    private int useGrey = 0; 
    
    private List<GameObject> clouds = new List<GameObject>();
    
    [SerializeField]
    private float speed = 2f;

    [SerializeField]
    private Vector2 frequency = new Vector2(0.6f,1f);

    /// <summary>
    /// A cloud is hidden when Random.Range(0, enableDisableRandom) returns 0, so with 3 about one
    /// cloud in three is hidden. With 1 or less, every cloud is hidden.
    /// </summary>
    [SerializeField]
    private int enableDisableRandom = 3;
    
    private void Start()
    {
        if(Instance == null)
        Instance = this;
        else
        {
            Destroy(gameObject); return;
        }
        
        // i always indexes the cloud that was just added, so clouds[i] below is the new instance.
        int i = 0;
        // Each axis starts at -1 and steps by a random amount from frequency until it reaches 2.
        // With steps of 0.6 to 1 that gives roughly 3 to 5 positions per axis, each placed at (x +
        // 0.5) * chunkSize and height 8.
        for (float x = -1; x < 2; x += Random.Range(frequency.x,frequency.y))
        {
            for (float z = -1; z < 2; z += Random.Range(frequency.x,frequency.y))
            {
                int r = Random.Range(0,enableDisableRandom);
                clouds.Add(Instantiate(cloudPrefab,
                    new Vector3((x + 0.5f) * MapGenerator.chunkSize,
                        8,
                        (z + 0.5f) * MapGenerator.chunkSize),
                    Quaternion.identity));

                if (useGrey == 1 && Random.Range(0,2) ==0 )
                {
                    clouds[i].GetComponent<MeshRenderer>().material = greyCloud;
                }
                else if (useGrey ==2)
                {
                    clouds[i].GetComponent<MeshRenderer>().material = greyCloud;

                }

                if (r == 0)
                {
                    clouds[i].GetComponent<MeshRenderer>().enabled = false;
                }
                else
                {
                    clouds[i].GetComponent<MeshRenderer>().enabled = true;
                }
                i++;
            }
        }
    }

    private void Update()
    {
        for (int i = 0; i < clouds.Count; i++)
        {
            clouds[i].transform.position += new Vector3(speed*0.3f,0, speed) * Time.deltaTime;
            CheckPositionValidity();
        }
    }

    public void ShiftPosition(Vector3 deltaPosition)
    {
        for (int i = 0; i < clouds.Count; i++)
        {
            clouds[i].transform.position += deltaPosition;
            CheckPositionValidity();
        }
    }

    private void CheckPositionValidity()
    {
        for (int i = 0; i < clouds.Count; i++)
        {
            bool replaced = false;
            // The box runs from -15 to 30, which is 45 units wide, so a 45-unit shift carries a
            // cloud to the opposite edge; for example x = 31 becomes x = -14.
            if (clouds[i].transform.position.x < -15)
            {
                clouds[i].transform.position += new Vector3(45,0,0);
                replaced = true;
            }
            
            if (clouds[i].transform.position.z < -15)
            {
                clouds[i].transform.position += new Vector3(0,0,45);
                replaced = true;
            }
            
            if (clouds[i].transform.position.x > 30)
            {
                clouds[i].transform.position -= new Vector3(45,0,0);
                replaced = true;
            }
            
            if (clouds[i].transform.position.z > 30)
            {
                clouds[i].transform.position -= new Vector3(0,0,45);
                replaced = true;
            }

            // r is drawn for every cloud, but it only changes visibility for clouds that were
            // wrapped this pass.
            int r = Random.Range(0,enableDisableRandom); 
            if (replaced)
            {
                clouds[i].GetComponent<MeshRenderer>().enabled =
                    r==0?false:true;
            }
        }
    }
}
