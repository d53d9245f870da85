using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// ChunkGenerator class that handles generation and destruction of single chunk (15x15m square) game world.
/// </summary>
[DisallowMultipleComponent]
public class ChunkGenerator : MonoBehaviour
{
    #region WorldGenSettings
    public List<GameObject> chunkBlocks;

    private int _chunkSize;

    private int[,] _map;

    [SerializeField]
    private int _chunkX;
    [SerializeField]
    private int _chunkY;

    [SerializeField]
    private int _localX;
    [SerializeField]
    private int _localY;


    [SerializeField]
    private GameObject blockPrefab;
    [SerializeField]
    private GameObject blockPrefabElevated;
    [SerializeField]
    private bool spawnMountains;
    [SerializeField]
    private bool spawnMountainsGroundCheck;
    [SerializeField]
    private float elevationRange = 2.0f;
    [SerializeField]
    private int spawnMountainChance = 10;
    #endregion


    #region BlockSpawnSettings
    [SerializeField]
    private float noiseScale = 0.25f;
    [SerializeField]
    private float _waterElevation = 0.5f;
    [SerializeField]
    private float _waterEnemyElevation = 0.3f;
    [SerializeField]
    private float _quickSandElevation = 0.3f;
    [SerializeField]
    private Vector2 _treeSpawnElevation = new Vector2(0.68f, 1f);
    [SerializeField]
    private Vector2 _grassSpawnElevation = new Vector2(0f, 1f);
    [SerializeField]
    private float _highElevation = 0.65f;
    [SerializeField]
    private float _slopeElevation = 0.63f;
    [SerializeField]
    private float _waterRenderLevel = -0.2f;

    [Header("VegetationSettings")]
    [SerializeField]
    private Vector2 _treesElevation = new Vector2(0.55f, 1f);
    [SerializeField]
    private Vector2 _grassElevation = new Vector2(0.5f, 0.7f);
    #endregion


    #region ObstacleSpawnSettings
    [SerializeField]
    private Vector2 _pickupElevation = new Vector2(0.7f, 1f);
    [SerializeField]
    private Vector4 _bigObstacleElevation = new Vector4(0, 0.3f, 0.7f, 1);
    [SerializeField]
    private Vector2 _enemyElevation = new Vector2(0.7f, 1f);
    [SerializeField]
    private Vector2 _1x1propsElevation = new Vector2(0.7f, 1f);
    [SerializeField]
    private Vector2 _2x2propsElevation = new Vector2(0.85f, 1f);
    [SerializeField]
    private Vector2 _2x3propsElevation = new Vector2(0.85f, 1f);
    [SerializeField]
    private Vector2 _enemySecondaryElevation = new Vector2(0.7f, 1f);
    [SerializeField]
    private Vector2 _quickSandRange = new Vector2(0.2f, 0.4f);
    #endregion

    /// <summary>
    /// Get global position of chunk.
    /// </summary>
    /// <returns>Vector2: chunkX and ChunkY position</returns>
    public Vector2 GetChunk()
    {
        return new Vector2(_chunkX, _chunkY);
    }

    /// <summary>
    /// Initialize all data and calculate chunk.
    /// </summary>
    /// <param name="globalX">Global x position relative to center chunk.</param>
    /// <param name="globalY">Global y position relative to center chunk.</param>
    /// <param name="localX">Local x position relative to center chunk.</param>
    /// <param name="localY">Local y position relative to center chunk.</param>
    public void Init(int globalX, int globalY, int localX, int localY)
    {
        _chunkX = globalX;
        _chunkY = globalY;

        _localX = localX;
        _localY = localY;

        _chunkSize = MapGenerator.chunkSize;
        _map = new int[_chunkSize, _chunkSize];

        // First frame chunk calculation to establish chunk map.
        for (int a = 0; a < _chunkSize; a++)
        {
            for (int b = 0; b < _chunkSize; b++)
            {
                GetChunkInfo(a, b, out WorldObjects.BlockType block, out float elevation, out float rotationAngle, out bool tree, out bool grass, out bool pickup, out int enemy, out int obstacle, true);
            }

        }

        chunkBlocks = new List<GameObject>(_chunkSize * _chunkSize);
    }

    /// <summary>
    /// Toggle state of all chunk block colliders. Used to simulate visual building process with state off.
    /// </summary>
    /// <param name="state">Collider state.</param>
    public void ToggleColliders(bool state)
    {
        for (int i = 0; i < chunkBlocks.Count; i++)
        {
            chunkBlocks[i].GetComponent<BoxCollider>().enabled = state;
        }
    }

    /// <summary>
    /// Start chunk generation coroutine with parameter for instant generation.
    /// </summary>
    public void GenerateChunkImmediate()
    {
        StartCoroutine(GenerationCoroutine(int.MaxValue));
    }

    /// <summary>
    /// Start chunk generation coroutine.
    /// </summary>
    public void GenerateChunk()
    {
        StartCoroutine(GenerationCoroutine(7));
    }

    /// <summary>
    /// Destroy chunk generation coroutine with parameter for instant destroy.
    /// </summary>
    public void DestroyChunkImmediate()
    {
        StartCoroutine(DestroyChunkCoroutine(int.MaxValue));
    }

    /// <summary>
    /// Destroy chunk generation coroutine.
    /// </summary>
    public void DestroyChunk()
    {
        StartCoroutine(DestroyChunkCoroutine(15));
    }

    /// <summary>
    /// Coroutine which generates chunk. Supports instant generation.
    /// </summary>
    /// <param name="maxBlocksPerFrame">Represents how many blocks are generated in one frame. Set to int.maxValue in instant mode.</param>
    /// <returns></returns>
    private IEnumerator GenerationCoroutine(int maxBlocksPerFrame)
    {
        int blocksThisFrame = 0;

        for (int a = 0; a < _chunkSize; a++)
        {
            for (int b = 0; b < _chunkSize; b++)
            {
                GetChunkInfo(a, b, out WorldObjects.BlockType block, out float elevation, out float rotationAngle, out bool tree, out bool grass, out bool pickup, out int enemy, out int obstacle);

                // Set player elevation for correct visuals.
                if (_chunkX == 0 && _chunkY == 0 && a == 0 && b == 0 && Time.timeScale == 0)
                {
                    FindObjectOfType<PlayerController>().transform.position += new Vector3(0, elevation, 0);
                }


                if(rotationAngle >= 0)
                {
                    GameObject tmp = InstantiateObject(block, new Vector3(a, elevation * elevationRange, b));
                    tmp.transform.rotation = Quaternion.Euler(0, rotationAngle, 0);
                }
                else
                {
                    InstantiateObject(block, new Vector3(a, elevation * elevationRange, b));
                }
              
                // Spawn tree at position with random rotation.
                if (tree)
                {
                    GameObject tmp = InstantiateObject(WorldObjects.BlockType.Tree, new Vector3(a, elevation * elevationRange + 0.47f, b));
                    tmp.transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
                }

                // Spawn vegetation grass.
                if (grass)
                {
                    InstantiateObject(WorldObjects.BlockType.Grass, new Vector3(a, elevation * elevationRange + 1.0f, b));
                }

                // Spawn pickup.
                if (pickup)
                {
                    if(SessionManager.Instance == null || !SessionManager.Instance.ScreenshotMode)
                    {
                        InstantiateObject(WorldObjects.BlockType.Pickup, new Vector3(a, elevation * elevationRange + 1.0f, b));
                    }
                }

                // Spawn enemy.
                if(enemy != -1)
                {
                    if(SessionManager.Instance == null || !SessionManager.Instance.ScreenshotMode)
                    {
                        bool skip = false;
                        if (_chunkX == 0 && _chunkY == 0 && a < 3 && b < 3)
                            skip = true;

                        if (_chunkY == -1 && _chunkX == -1)
                            if (a > _chunkSize - 3 || b > _chunkSize - 3)
                                skip = true;

                        if (_chunkY == 0 && _chunkX == -1)
                            if (a > _chunkSize - 3 || b < 3)
                                skip = true;

                        if (_chunkY == -1 && _chunkX == 0)
                            if (a < 3 || b > _chunkSize - 3)
                                skip = true;


                        if (!skip)
                        {
                            InstantiateObject(WorldObjects.BlockType.Enemy + enemy, new Vector3(a, elevation * elevationRange + 0.6f, b));
                        }

                    }
                }

                // Spawn obstacle
                if(obstacle != -1)
                {
                    if(obstacle < 6)
                    {
                        InstantiateObject(WorldObjects.BlockType.BigObstacle7x7 + obstacle, new Vector3(a, elevation * elevationRange, b));
                    }
                    else
                    {
                        var tmp = InstantiateObject(WorldObjects.BlockType.BigObstacle7x7 + obstacle, new Vector3(a, elevation * elevationRange, b));
                        tmp.transform.rotation = Quaternion.Euler(0, Random.Range(0,4) * 90, 0);
                    }
                }

                blocksThisFrame++;
                if(blocksThisFrame > maxBlocksPerFrame)
                {
                    blocksThisFrame = 0;
                    yield return null;
                }
            }
        }

        yield return null;
    }


    /// <summary>
    /// Function that gets global noise value at supplied coordinates.
    /// </summary>
    /// <param name="x">int; X value of local coordinates</param>
    /// <param name="y">int; Y value of local coordinates</param>
    /// <returns></returns>
    public float GetNoiseAtCoordinates(int x, int y)
    {
        return Mathf.PerlinNoise(((_chunkX + WorldObjects.Instance.noiseOffset) * _chunkSize + x + 0.1f) * noiseScale, ((_chunkY + WorldObjects.Instance.noiseOffset) * _chunkSize + y + 0.1f) * noiseScale);
    }


    /// <summary>
    /// Function that gets global valuse of chunk calculation.
    /// </summary>
    /// <param name="x">int; Local x value</param>
    /// <param name="y">int; Local y value</param>
    /// <param name="block">Out: Type of block, informs generator about spawning correct block</param>
    /// <param name="elevation">Out: Elevation of block, informs generator about correct block height</param>
    /// <param name="rotationAngle">Out: Negative if not a rounded block, informs generator about correct block rotation</param>
    /// <param name="tree">Out: determines if tree prop should be spawned on block.</param>
    /// <param name="grass">Out: determines if grass prop should be spawned on block.</param>
    /// <param name="pickup">Out: determines if pickup prop should be spawned on block.</param>
    /// <param name="enemy">Out: determines if enemy prop should be spawned on block.</param>
    /// <param name="obstacle">Out: determines if obstacle prop should be spawned on block.</param>
    /// <param name="onlyBaseTerrain">If supplied true, it will not calculate anything outside of terrain generation.</param>
    private void GetChunkInfo(int x, int y, out WorldObjects.BlockType block, out float elevation, out float rotationAngle, out bool tree, out bool grass, out bool pickup, out int enemy, out int obstacle, bool onlyBaseTerrain = false)
    {
        block = WorldObjects.BlockType.Water;
        rotationAngle = -1f;
        tree = false;
        grass = false;
        pickup = false;
        enemy = -1;
        obstacle = -1;

        elevation = 0;
        float noise = GetNoiseAtCoordinates(x, y);

        // Pseudo GPS coordinate generation.
        float gpsNoise = GetNoiseAtCoordinates((x - 20) * 10, (y - 20) * 10);
        float quickSandNoise = GetNoiseAtCoordinates(x + 75, y + 75);

        // Evaluate block properies.
        if (noise > _highElevation)
        {
            elevation = 1;
            block = WorldObjects.BlockType.Elevated;
        }
        else if (noise > _slopeElevation)
        {
            int slopeMode = 0;
            rotationAngle = GetSlopeAngle(x, y, _highElevation, _slopeElevation, out slopeMode);
            if (rotationAngle >= 0)
            {
                elevation = 1;
                block = WorldObjects.BlockType.Slope + slopeMode;
            }
            else
            {
                rotationAngle = -1;
                elevation = 0;
                block = WorldObjects.BlockType.Ground;
            }
        }
        else if (noise > _waterElevation)
        {
            elevation = 0;
            block = WorldObjects.BlockType.Ground;
        }
        else if (noise <= _waterEnemyElevation && gpsNoise.InRange(_enemyElevation))
        {
            enemy = 0;
            elevation = _waterRenderLevel;
            block = WorldObjects.BlockType.Water;
        }
        else
        {
            elevation = _waterRenderLevel;
            block = WorldObjects.BlockType.Water;
        }

        // Quicksand generation.
        if (_map[x, y] >= 0)
        {
            _map[x, y] = (int)block;
        }
        if (block == WorldObjects.BlockType.Ground)
        {
            if (quickSandNoise <= _quickSandElevation && noise.InRange(_quickSandRange))
            {
                elevation -= 0.05f;
                block = WorldObjects.BlockType.Quicksand;
                _map[x, y] = -1;
            }
        }

        if (onlyBaseTerrain)
        {
            return;
        }


        // Spawn mountains.
        if (spawnMountains)
        {
            if (spawnMountainsGroundCheck && (block == WorldObjects.BlockType.Ground || block == WorldObjects.BlockType.Elevated))
            {
                if (GetBigObjectPlacement(x, y, 8, 8))
                {
                    obstacle = 3;
                    return;
                }
            }

            if (Random.Range(0, spawnMountainChance) == 0 && !spawnMountainsGroundCheck && x == 0 && y == 0)
            {
                for (int a = 0; a < 10; a++)
                {
                    for (int b = 0; b < 10; b++)
                    {
                        _map[a, b] = -2;
                    }
                }
            }
            if (x == 9 && y == 9 && _map[9, 9] == -2 && !spawnMountainsGroundCheck)
            {
                obstacle = 3;
                return;
            }
        }


        if (block == WorldObjects.BlockType.Ground || block == WorldObjects.BlockType.Elevated)
        {
            float treeNoise = GetNoiseAtCoordinates((x - 100) * 10, (y - 100) * 10);
            float grassNoise = GetNoiseAtCoordinates((x - 100) * 2, (y - 100) * 2);
            float pickupNoise = GetNoiseAtCoordinates((x - 50) * 10, (y - 50) * 10);
            float obstacleNoise = GetNoiseAtCoordinates(x * 10, y * 10);
            float propNoise = GetNoiseAtCoordinates((x - 50) * 13, (y - 50) * 13);


            // Check tree placement.
            if (noise.InRange(_treeSpawnElevation) && treeNoise.InRange(_treesElevation))
            {
                if (GetBigObjectPlacement(x, y, 1, 1))
                {
                    tree = true;
                }
            }

            // Check grass Placement.
            if (noise.InRange(_grassSpawnElevation) && grassNoise.InRange(_grassElevation))
            {
                grass = true;
            }

            // Check large obstacle placement.
            if (obstacleNoise.InRange(_bigObstacleElevation.Part(false)))
            {
                if (GetBigObjectPlacement(x - 6, y - 6, 7, 7))
                {
                    obstacle = 0;
                }
                else if (GetBigObjectPlacement(x - 5, y - 5, 6, 6))
                {
                    obstacle = 1;
                }
            }
            else if (obstacleNoise.InRange(_bigObstacleElevation.Part(true)))
            {
                if (GetBigObjectPlacement(x - 4, y - 4, 5, 5))
                    obstacle = 2;
            }

            // Check snake placement.
            if (gpsNoise.InRange(_enemySecondaryElevation))
            {
                if (GetBigObjectPlacement(x - 2, y, 3, 1))
                {
                    enemy = 1;
                }
                else if (GetBigObjectPlacement(x, y - 2, 1, 3))
                {
                    enemy = 2;
                }
            }

            // Check pickup placement.
            if (pickupNoise.InRange(_pickupElevation) && !treeNoise.InRange(_treesElevation) && GetBigObjectPlacement(x, y, 1, 1))
            {
                if (!MapGenerator.Instance.PickupTakenHere(new Vector3(_chunkX * MapGenerator.chunkSize + x, 0, _chunkY * MapGenerator.chunkSize + y)))
                {
                    pickup = true;
                }
                _map[x, y] = -1;
            }
            // Check 1x1 prop placement.
            else if (pickupNoise.InRange(_1x1propsElevation))
            {
                if (GetBigObjectPlacement(x, y, 1, 1))
                {
                    obstacle = 6;
                }
            }


            // Check 2x2 placement.
            if (propNoise.InRange(_2x2propsElevation))
            {
                if (GetBigObjectPlacement(x - 1, y - 1, 2, 2))
                {
                    obstacle = 4;
                }
            }
            else if (propNoise.InRange(_2x3propsElevation))
            {
                if (GetBigObjectPlacement(x - 1, y - 2, 2, 3))
                {
                    obstacle = 5;
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that destroys chunk. Supports instant destroy
    /// </summary>
    /// <param name="maxBlocksPerFrame">Represents how many blocks are destroyed in one frame. Set to int.maxValue in instant mode.</param>
    private IEnumerator DestroyChunkCoroutine(int maxBlocksPerFrame)
    {
        int blocksThisFrame = 0;
        // Destroy all blocks.
        for (int i = 0; i < chunkBlocks.Count; i++)
        {
            WorldObjects.Instance.DestroyGameObject(chunkBlocks[i]);
            blocksThisFrame++;

            if (blocksThisFrame > maxBlocksPerFrame)
            {
                blocksThisFrame = 0;
                yield return null;
            }
        }
        // Destroy chunk itself.
        Destroy(this.gameObject);
        yield return null;
    }

    /// <summary>
    /// Function that registers prop placement in the chunk map.
    /// </summary>
    /// <param name="x">Position x</param>
    /// <param name="y">Position y</param>
    /// <param name="w">Width, position x + w must be smaller than chunk size</param>
    /// <param name="h">Height, position y + h must be smaller than chunk size</param>
    /// <returns></returns>
    private bool GetBigObjectPlacement(int x, int y, int w, int h)
    {
        // Boundary check.
        if (x < 0 || x + w >= _chunkSize || y < 0 || y + h >= _chunkSize)
            return false;

        // Check all block of the new object and mark them as used.
        int block = _map[x, y];
         
        if (block < 0)
            return false;

        for (int i = x; i < x + w; i++)
        {
            for (int j = y; j < y + h; j++)
            {
                if (_map[i, j] != block || _map[i, j] < 0)
                    return false;
            }
        }

        for (int i = x; i < x + w; i++)
        {
            for (int j = y; j < y + h; j++)
            {
                _map[i, j] = -1;
            }
        }
        return true;
    }

    /// <summary>
    /// Calculates slope of chunk with supplied elevation and checks if it is a valid slope. Also sets the type of slope to find which needs to be spawnd.
    /// </summary>
    /// <param name="x">Local x coordinate at the chunk center.</param>
    /// <param name="y">Local y coordinate at the chunk center.</param>
    /// <param name="elevationCompare">Elevation which is counted as "high"</param>
    /// <param name="elevationCompareLower">Elevation which is counted as "low"</param>
    /// <param name="slopeMode">Out: determines which type of slope is to be spawned.</param>
    /// <returns></returns>
    private float GetSlopeAngle(int x, int y, float elevationCompare, float elevationCompareLower, out int slopeMode)
    {
        int[,] sample = new int[3, 3];

        // Calculate noise values for all adjacent blocks and convert them into 4 compare options.
        // -1 - Terrain is LOWER than lowerCompare
        //  1 - Terrain is HIGHER than higherCompare
        //  0 - Terrain is BETWEEN lowerCompare and higherCompare. This number should not stay here if our logic is correct.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                float noise = GetNoiseAtCoordinates(x - 1 + i, y - 1 + j);

                sample[i, j] = 0;
                if (noise > elevationCompare)
                {
                    sample[i, j] = 1;
                }

                if (noise < elevationCompareLower)
                {
                    sample[i, j] = -1;
                }
            }
        }

        slopeMode = 2;
        // Check if it is a double side slope.
        if (sample[1, 0] == 1 && sample[2, 1] == 1 && sample[0, 1] == 0 && sample[1, 2] == 0)
        {
            return 270;
        }
        else if (sample[1, 2] == 1 && sample[2, 1] == 1 && sample[0, 1] == 0 && sample[1, 0] == 0)
        {
            return 180;
        }
        else if (sample[1, 2] == 1 && sample[0, 1] == 1 && sample[1, 0] == 0 && sample[2, 1] == 0)
        {
            return 90;
        }
        else if (sample[1, 0] == 1 && sample[0, 1] == 1 && sample[2, 1] == 0 && sample[1, 2] == 0)
        {
            return 0;
        }

        slopeMode = 1;
        // Check if it is a corner slope.
        if (sample[2, 0] == 1 && sample[1, 0] == 0 && sample[2, 1] == 0)
        {
            return 270;
        }
        else if (sample[2, 2] == 1 && sample[1, 2] == 0 && sample[2, 1] == 0)
        {
            return 180;
        }
        else if (sample[0, 2] == 1 && sample[1, 2] == 0 && sample[0, 1] == 0)
        {
            return 90;
        }
        else if (sample[0, 0] == 1 && sample[1, 0] == 0 && sample[0, 1] == 0)
        {
            return 0;
        }

        slopeMode = 0;
        // Check if it is a single side slope.
        if ((sample[1, 0] == 0 && sample[1, 2] == 0) || sample[0, 1] == -1)
        {
            if (sample[2, 1] == 1)
            {
                return 270;
            }
        }
        
        if (sample[0, 1] == 1)
        {
            if ((sample[1, 0] == 0 && sample[1, 2] == 0) || sample[2, 1] == -1)
            {
                return 90;
            }
        }

        if (sample[1, 0] == -1 || (sample[0, 1] == 0 && sample[2, 1] == 0))
        {
            if (sample[1, 2] == 1)
            {
                return 180;
            }
        }

        if (sample[1, 0] == 1)
        {
            if (sample[1, 2] == -1 || (sample[0, 1] == 0 && sample[2, 1] == 0))
                return 0;

        }

        return -1;
    }

    /// <summary>
    /// Instansiates the prefab through the WorldObjects singleton class.
    /// </summary>
    /// <param name="type">Type of prefab.</param>
    /// <param name="position">Position of new prefab instance locally.</param>
    /// <returns></returns>
    GameObject InstantiateObject(WorldObjects.BlockType type, Vector3 position)
    {

        GameObject tmp = WorldObjects.Instance.Instantiate(type, Vector3.zero, this.transform);
        tmp.transform.localPosition = position;
        chunkBlocks.Add(tmp);
        return tmp;
    }
}
