/*
 * Keeps one ObjectPool per BlockType, indexed by the enum's integer value, so blocks and poolSize
 * must follow the enum's order. Awake builds the pools and swaps in variant lists for trees,
 * pickups (weighted), extra props and, when given, the 5x5 obstacle slot. Instantiate forwards to
 * the pool for a type. DestroyGameObject offers an object to each pool until one accepts it. Awake
 * also picks a random noiseOffset.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class WorldObjects : MonoBehaviour
{
    public enum BlockType
    {
        Ground,
        Elevated,
        Water,
        Slope,
        SlopeCorner,
        SlopeCornerInverse,
        Tree,
        Grass,
        Pickup,
        Enemy,
        Enemy2,
        Enemy3,
        BigObstacle7x7,
        BigObstacle5x5,
        BigObstacle3x3,
        BigObstacle10x10,
        Medium2x2Obstacle,
        Medium2x3Obstacle,
        Extra1x1Props,
        Quicksand
    }

    public bool LoadingInstance;
    public static WorldObjects Instance;

    [SerializeField] List<GameObject> blocks = new List<GameObject>();

    [SerializeField] List<int> poolSize = new List<int>();

    [Header("Variable")]
    [SerializeField] private List<GameObject> trees = new List<GameObject>();
    [SerializeField] private List<GameObject> pickups = new List<GameObject>();
    [SerializeField] private List<int> pickupWeights = new List<int>();
    [SerializeField] private List<GameObject> enemyCars = new List<GameObject>();
    [SerializeField] private List<GameObject> extra1x1Props = new List<GameObject>();
    [SerializeField] private List<GameObject> obstacles4x4 = new List<GameObject>();

    private List<ObjectPool> objectPools;

    public int noiseOffset = 10000;

    void Awake() {
        if (Instance == null) {
            Instance = this;
            // Integer Random.Range excludes the upper bound, giving 5000 to 49999. Only the first
            // instance picks it.
            noiseOffset = Random.Range(5000, 50000);
            Debug.Log("Noise offset: " + noiseOffset);
        }
        else {
            Destroy(gameObject);
            // The duplicate returns so it builds no pools.
            return;
        }

        if (blocks.Count != poolSize.Count) {
            // A mismatch is only logged. The loop below still indexes poolSize for every block
            // index.
            Debug.LogError("number of game objects doesnt match number of pools");
        }

        objectPools = new List<ObjectPool>(blocks.Count);
        for (var i = 0; i < blocks.Count; ++i) {
            // For the variant slots, the blocks entry only keeps the index. Its prefab is not
            // used, while poolSize[i] still sets the pool size.
            if (i == (int) BlockType.Tree) {
                objectPools.Add(new ObjectPool(trees, poolSize[i], transform));
            } else if (i == (int) BlockType.Pickup) {
                objectPools.Add(new ObjectPool(pickups, poolSize[i], transform, pickupWeights));
            }
            else if (i == (int) BlockType.Extra1x1Props) {
                objectPools.Add(new ObjectPool(extra1x1Props, poolSize[i], transform));
            } else if (i == (int) BlockType.BigObstacle5x5 && obstacles4x4.Count > 0) {
                objectPools.Add(new ObjectPool(obstacles4x4, poolSize[i], transform));
            } else {
                objectPools.Add(new ObjectPool(blocks[i], poolSize[i], transform));
            }
        }
    }

    public GameObject Instantiate(BlockType type, Vector3 position, Quaternion rotation, Transform parent = null) {
        // The enum value is the pool's list index.
        return objectPools[(int) type].Instantiate(position, rotation, parent);
    }

    public GameObject Instantiate(BlockType type, Vector3 position, Transform parent = null) {
        return objectPools[(int) type].Instantiate(position, parent);
    }


    public void DestroyGameObject(GameObject gameObject) {
        // A linear search across pools. An object no pool handed out is left untouched.
        for (var i = 0; i < objectPools.Count; ++i) {
            if (objectPools[i].Destroy(gameObject)) {
                break;
            }
        }
    }

    [Button]
    public void DumpChunksInfo() {
        foreach (var chunk in objectPools) {
            chunk.DumpChunkInfo();
        }
    }
}
