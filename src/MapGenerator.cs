using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// MapGenerator class which handles generation of game world.
/// </summary>
[DisallowMultipleComponent]
public class MapGenerator : MonoBehaviour
{
    public static MapGenerator Instance;

    [SerializeField]
    private GameObject _chunkPrefab;
    [SerializeField]
    private GameObject _player;

    public static int chunkSize = 15;

    /// <summary>
    /// Current center chunk location.
    /// </summary>
    [SerializeField]
    public Vector2Int currentLocation = new Vector2Int(0, 0);

    public HashSet<string> pickupsTaken = new HashSet<string>();
    private Hashtable chunksInMemory = new Hashtable();

    public Vector3 GetRealOffset()
    {
        return new Vector3(currentLocation.x * chunkSize, 0, currentLocation.y * chunkSize);
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            PopulateAdjacentChunks(true);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        // Calculate bonus chunk correction offset.
        int offsetX = (int)Mathf.Floor(_player.transform.position.x / chunkSize);
        int offsetY = (int)Mathf.Floor(_player.transform.position.z / chunkSize);

        // Move player elevation gamemark higher to prevent accidentally moving unclaimable blocks.
        if (!_player.GetComponent<PlayerController>().moveElevationMark)
        {
            _player.GetComponent<PlayerController>().moveElevationMark = true;
        }
        
        // If player transform is past chunk border.
        if (_player.transform.position.x > chunkSize || _player.transform.position.z > chunkSize || _player.transform.position.x < 0 || _player.transform.position.z < 0)
        {
            // Reset origin point of snake movement to align with the new center chunk.
            _player.transform.GetComponentInParent<SnakeMovement>().ResetOrigin(new Vector3((chunkSize + _player.transform.position.x ) % chunkSize, 0, (chunkSize + _player.transform.position.z) % chunkSize));

            // Lower Y back to normal.
            _player.GetComponent<PlayerController>().moveElevationMark = false;

            // offset old location by aligned offset.
            currentLocation.x += offsetX;
            currentLocation.y += offsetY;

            // Generate and erase chunks so memory management doesn't explode.
            PopulateAdjacentChunks();
            EraseNotAdjacentChunks();
        }
    }

    /// <summary>
    /// Returns a reference to a specific chunk given the specific transform location.
    /// </summary>
    /// <param name="location">World location of chunk location. Y is usually always 0.</param>
    /// <returns></returns>
    public GameObject GetChunkAt(Vector3 location)
    {
        int x = (int)Mathf.Floor(location.x / chunkSize);
        int y = (int)Mathf.Floor(location.z / chunkSize);

        return (GameObject)chunksInMemory[ChunkKey(x + currentLocation.x, y + currentLocation.y)];
    }


    /// <summary>
    /// This function marks a "pickup" as taken. Chunks take that into account when spawning them in. This ensures no two pickups are spawned on a single spawn location.
    /// </summary>
    /// <param name="location"></param>
    public void AddTakenPickup(Vector3 location)
    {
        pickupsTaken.Add(ChunkKey((int)location.x + currentLocation.x * chunkSize, (int)location.z + currentLocation.y * chunkSize));
    }

    public bool PickupTakenHere(Vector3 location)
    {
        return pickupsTaken.Contains(ChunkKey((int)location.x, (int)location.z));
    }

    /// <summary>
    /// Generates all chunks adjacent to the center chunk.
    /// </summary>
    /// <param name="immediateGeneration">Should chunks be visually generated over time, or should they be generated in one frame?</param>
    private void PopulateAdjacentChunks(bool immediateGeneration = false)
    {
        // Move through a 3x3 grid of chunks.
        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                int globalX = currentLocation.x + i;
                int globalY = currentLocation.y + j;
                // If the chunk isn't already created, create a new one.
                if (!ChunkIsInMemory(globalX, globalY))
                {
                    GameObject chunk = Instantiate(_chunkPrefab, new Vector3(i * chunkSize, 0, j * chunkSize), Quaternion.identity);

                    // Initialise chunk filed.
                    chunk.GetComponent<ChunkGenerator>().Init(globalX, globalY, i, j);

                    if (WorldObjects.Instance.LoadingInstance)
                    {
                        immediateGeneration = true;
                    }

                    // Start chunk generation.
                    if (immediateGeneration)
                        chunk.GetComponent<ChunkGenerator>().GenerateChunkImmediate();
                    else
                        chunk.GetComponent<ChunkGenerator>().GenerateChunk();

                    // Place chunk in memory.
                    chunksInMemory.Add(ChunkKey(globalX, globalY), chunk);
                }
                // Otherwise, move chunk to the position of the newly created chunk
                else
                {
                    GameObject chunk = (GameObject)chunksInMemory[ChunkKey(globalX, globalY)];
                    chunk.transform.position = new Vector3(i * chunkSize, 0, j * chunkSize);
                }
            }
        }
    }

    /// <summary>
    /// Find not adjacent chunks within 5x5 bounds, move them outside the game bounds and start destroy process.
    /// </summary>
    private void EraseNotAdjacentChunks()
    {
        // Move through a 5x5 grid of chunks.
        for (int i = -2; i < 3; i++)
        {
            for (int j = -2; j < 3; j++)
            {
                if (Mathf.Abs(i) >= 2 || Mathf.Abs(j) >= 2)
                {
                    int globalX = currentLocation.x + i;
                    int globalY = currentLocation.y + j;

                    // If chunk exists it needs to be cleared from memory.
                    if (ChunkIsInMemory(globalX, globalY))
                    {
                        GameObject chunk = (GameObject)chunksInMemory[ChunkKey(globalX, globalY)];

                        // Remove from memory.
                        chunksInMemory.Remove(ChunkKey(globalX, globalY));

                        // Move chunk outside world bounds
                        chunk.transform.position -= new Vector3(-100, 0, -100);

                        // Begin destruction process.
                        if (WorldObjects.Instance.LoadingInstance)
                        {
                            chunk.GetComponent<ChunkGenerator>().DestroyChunkImmediate();
                        }
                        else
                        {
                            chunk.GetComponent<ChunkGenerator>().DestroyChunk();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Debug function which logs available chunks in memory as a " | " separated list of coordinates.
    /// </summary>
    [Button(ButtonSizes.Small)]
    public void DumpHashtableData()
    {
        var str = string.Join(" | ", chunksInMemory.Keys.Cast<object>().Select(x => x.ToString()).ToArray());
        Debug.Log(str);
    }

    private bool ChunkIsInMemory(int x, int y)
    {
        return chunksInMemory.ContainsKey(ChunkKey(x, y));
    }

    private string ChunkKey(int x, int y)
    {
        return x + "+" + y;
    }
}
