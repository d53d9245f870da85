/*
 * Each physics step, turns touch or joystick input into a heading, checks for pickups and
 * collisions, then drives the snake. Touch mode (controls 0, read from PlayerPrefs) raycasts the
 * touch onto the ground. Otherwise the input axes are mapped onto diagonal world axes.
 * SetElevation reads the ground tag under the head to choose a speed factor and a target height,
 * combines it with speeds stored in the snake's trail, then either slides along a wall or passes
 * the speed to SnakeMovement.Move. CheckCollision casts forward rays from body parts: a pickup
 * grows the snake, adds time, plays a sound and returns the object to its pool; an enemy ends the
 * game.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

[DisallowMultipleComponent]
public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// When set, CheckCollision returns immediately.
    /// </summary>
    public bool ignoreCollision = false;
    public bool ignoreMovementObstacles = false;
    /// <summary>
    /// A Time.time value. Until it passes, collision checks and head height easing both pause.
    /// SnakeMovement.ResetOrigin sets it.
    /// </summary>
    public float ignoreCollisionUntil = 0;

    /// <summary>
    /// Both input paths keep y at 0. SnakeMovement uses this only inside LookRotation, so its
    /// length has no effect there.
    /// </summary>
    [SerializeField] public Vector3 _direction;
    [SerializeField] private LayerMask _groundLayer;
    [SerializeField] private LayerMask _pickupLayer;
    [SerializeField] private LayerMask _playerLayer;
    [SerializeField] private LayerMask _obstaclesLayer;

    [SerializeField] private GameObject warningMessage;
    [SerializeField] private GameObject popupText;
    [SerializeField] private GameObject elevationMark;
    [SerializeField] private GameObject controllerCanvas;

    private float warningMessageAccumulation = 0;
    private SnakeMovement _snakeMovement;
    /// <summary>
    /// Copied into each new trail sample by SnakeMovement.AddPosition.
    /// </summary>
    public float lastSpeedModifier = 1;
    public bool moveElevationMark = true;
    [SerializeField] private float elevationMarkOffset = 0.1f;
    /// <summary>
    /// 1 selects joystick mode, the default. 0 selects touch steering and removes the on-screen
    /// controller.
    /// </summary>
    private int controls = 1;

	// Use this for initialization
	void Awake ()
	{
	    _snakeMovement = GetComponentInParent<SnakeMovement>();
        // Without a saved key, joystick mode stays on and the canvas is kept.
        if (PlayerPrefs.HasKey("controls")) {
            controls = PlayerPrefs.GetInt("controls");
            if (controls == 0) {
                Destroy(controllerCanvas);
            }

        }
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        Vector2 touchPosition = new Vector2();

	    if (controls == 0) {
	        // Only a single touch steers. With two or more fingers, the heading stays unchanged.
	        if (Input.touchCount == 1) {
	            touchPosition = Input.touches[0].position;
	            Ray toWorld = Camera.main.ScreenPointToRay(touchPosition);
	            RaycastHit hit;
	            if (Physics.Raycast(toWorld, out hit, Mathf.Infinity, _groundLayer.value)) {
	                // The flat vector from the player to the touched ground point.
	                _direction = new Vector3(hit.point.x - transform.position.x, 0, hit.point.z - transform.position.z);
	            }

	        }
	    }
	    else {
	        // A 0.1 dead zone on either axis. Inside it the previous heading is kept.
	        if (Mathf.Abs(CrossPlatformInputManager.GetAxis("Horizontal")) > 0.1f || Mathf.Abs(CrossPlatformInputManager.GetAxis("Vertical")) > 0.1f) {
	            // Vertical maps to (1,0,1) and Horizontal to (1,0,-1). For example, vertical 1
	            // with horizontal 0 gives (1,0,1), and both at 1 gives (2,0,0).
	            _direction = new Vector3(1f, 0, 1f) * CrossPlatformInputManager.GetAxis("Vertical") + new Vector3(1f, 0, -1f) * CrossPlatformInputManager.GetAxis("Horizontal");

	        }
	    }

	    // Collisions are checked before the move for this step.
	    CheckCollision();
        SetElevation();

    }

    void SetElevation()
    {
        RaycastHit hit;
        float speed = _snakeMovement.speed;
        float speedModifier = 1;
        // The loop runs once, so only the head (index 0) samples the ground.
        for (int i = 0; i < 1; i++) {
            // The ray starts 5 units above the part and reaches 10 down, so ground within 5 units
            // above or below is found.
            if (Physics.Raycast(_snakeMovement.BodyParts[i].position + new Vector3(0, 5, 0), Vector3.down, out hit, 10f, _groundLayer.value))
            {
                float markOffset = elevationMarkOffset;
                // The base target height is 0.45 above the ground. Grass, snow and quicksand lower
                // it further.
                float toPosition = hit.point.y + 0.45f;
                if (hit.collider.CompareTag("Water"))
                {
                    speedModifier = speedModifier.AssignIfLower(0.75f);
                }
                else if (hit.collider.CompareTag("Grass"))
                {
                    speedModifier = speedModifier.AssignIfLower(0.9f);
                    toPosition -= 0.32f;
                } else if (hit.collider.CompareTag("Quicksand"))
                {
                    speedModifier = speedModifier.AssignIfLower(0.5f);
                    toPosition -= 0.1f;
                } else if (hit.collider.CompareTag("Sand"))
                {
                    speedModifier = speedModifier.AssignIfLower(0.8f);
                } else if (hit.collider.CompareTag("Snow"))
                {
                    speedModifier = speedModifier.AssignIfLower(0.8f);
                    toPosition -= 0.32f;
                } else if (hit.collider.CompareTag("Ice"))
                {
                    // Ice is the only tag using AssignIfHigher. Its mark offset of -1 sets the
                    // elevation mark 1 unit below the hit point.
                    speedModifier = speedModifier.AssignIfHigher(1.15f);
                    markOffset = -1;
                }
                // Stored before trail speeds are folded in, so each trail sample records only the
                // ground factor under the head.
                lastSpeedModifier = speedModifier;
                if (i == 0 && elevationMark != null && moveElevationMark)
                {
                    elevationMark.transform.position = hit.point + new Vector3(0, markOffset, 0);
                }

                // Height easing moves at 3 units per second and pauses during the same grace
                // window as collision checks.
                if (i == 0 && Time.time >= ignoreCollisionUntil)
                {
                    transform.position = Vector3.MoveTowards(transform.position,
                        new Vector3(transform.position.x, toPosition, transform.position.z),
                        3f * Time.smoothDeltaTime);
                    
                }
            }
        }
        
        // Each trail sample's stored speed is folded in with AssignIfLower, the same combinator
        // the slowing surfaces use.
        for (int i = 0; i < _snakeMovement._positions.Count; i++) {
            speedModifier = speedModifier.AssignIfLower(_snakeMovement._positions[i].speed);
        }
        // For example, a base speed of 1 with a factor of 0.75 gives 0.75.
        speed *= speedModifier;


        // A 0.2-unit forward ray against obstacles. ignoreMovementObstacles turns sliding off
        // entirely.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 0.2f, _obstaclesLayer.value) && !ignoreMovementObstacles) {
            Debug.DrawRay(hit.point, hit.normal, Color.magenta);
            
            // Only near-vertical faces (normal y no more than 0.1) cause sliding.
            if (hit.normal.y <= 0.1f) {
                // Facing (0,0,1) into a wall with normal (-0.71,0,-0.71) gives (-0.71,0,0.29),
                // about 0.77 long. Move then scales that vector by 0.77 × speed, so the head
                // slides sideways at about 0.59 of full speed.
                var normalDirection = hit.normal + transform.forward;

                // If the deflected path is blocked too, speed becomes 0. Move still runs, turning
                // the head and laying out the body without moving forward.
                if (!Physics.Raycast(transform.position, normalDirection, out hit, 0.2f, _obstaclesLayer.value)) {
                    // Returning here skips the plain forward Move below.
                    _snakeMovement.Move(normalDirection.magnitude * speed, normalDirection);
                    return;
                }
                else {
                    speed = 0;
                }
            }
        }
        
        _snakeMovement.Move(speed);
    }

    void CheckCollision()
    {
        if (ignoreCollision || Time.time < ignoreCollisionUntil) {
            return;
        } 
           
        // Checks every other body part up to index 10. For example, 7 parts gives indices 0, 2, 4
        // and 6.
        for (var i = 0; i < Mathf.Min(_snakeMovement.BodyParts.Count, 11); i += 2) {
            RaycastHit hit;
            
            // The ray uses the pickup layer mask, so enemies are caught here only when they are on
            // that layer.
            if (Physics.Raycast(
                _snakeMovement.BodyParts[i].position,
                _snakeMovement.BodyParts[i].forward,
                out hit,
                0.5f,
                _pickupLayer.value
            )) {
                if (hit.collider.CompareTag("Pickup"))
                {
                    // cancel running tweens
                    transform.DOKill();
                    // Scale is reset after killing running tweens so a new punch starts from 1 and
                    // does not stack on an unfinished one.
                    transform.localScale = Vector3.one;
                    transform.DOPunchScale(Vector3.one * 0.25f, 0.5f, 1, 0);
                    
                    // snake grab coin (sphere)
                    GameObject chunk = MapGenerator.Instance.GetChunkAt(hit.transform.position);
                    if (chunk != null)
                    {
                        // The chunk stops listing the pickup before it goes back to the pool.
                        chunk.GetComponent<ChunkGenerator>().chunkBlocks.Remove(hit.collider.gameObject);
                    }
                    
                    if (hit.transform.gameObject.GetComponent<Pickup>() != null) {
                        // The int cast truncates. For example, a timeAdd of 5.7 shows "+5s".
                        SpawnPopup(chunk).GetComponent<PopupText>().Init("+"+(int)hit.transform.gameObject.GetComponent<Pickup>().GetTimeAdd()+"s");
                        
                        // add 1 sphere (part) to SNAKE
                        _snakeMovement.AddTailPiece();
                        // The trail cap grows with the body, so the new piece has history to
                        // follow.
                        _snakeMovement.numOfPositionsToMaintain++;
                        // add timer
                        Timer.Instance.AddTime(hit.transform.gameObject.GetComponent<Pickup>().GetTimeAdd());
                        // play sound
                        AudioController.Instance.PlayPickupSoundEffect();
                    }

                    // remove coin (sphere)
                    MapGenerator.Instance.AddTakenPickup(hit.transform.position);
                    WorldObjects.Instance.DestroyGameObject(hit.collider.gameObject);
                    // Disabling the collider stops it from registering further hits.
                    // ObjectPool.Instantiate turns a pickup's SphereCollider back on when the
                    // object is reused.
                    hit.collider.enabled = false;
                }
                else if (hit.collider.CompareTag("Enemy"))
                {
                    Debug.Log("ENEMY COLLISION");
                    GameManager.Instance.LoseGame(GameManager.LostGameReason.ENEMY_COLLISION);
                }
            }
        }

        RaycastHit hit2;
        // A short head ray against the player layer. Any collider there tagged Enemy counts as the
        // snake hitting itself.
        if (Physics.Raycast(_snakeMovement.BodyParts[0].position, _snakeMovement.BodyParts[0].forward, out hit2, 0.1f, _playerLayer.value))
        {
            if (hit2.collider.CompareTag("Enemy")) {
                Debug.Log("PLAYER COLLISION");
                GameManager.Instance.LoseGame(GameManager.LostGameReason.SELF_COLLISION);
            }
           
        }
    }

    public GameObject SpawnPopup(GameObject chunk)
    {
        GameObject obj;
        if (chunk != null) {
            // With a chunk, the popup is parented to it. Without one, it goes to the scene root.
            obj = Instantiate(popupText, chunk.transform);
        }
        else {
            obj = Instantiate(popupText);
        }
        obj.transform.rotation = popupText.transform.rotation;
        // Placed 1 unit above the player, keeping the prefab's rotation.
        obj.transform.position = this.transform.position + new Vector3(0, 1f, 0);

        return obj;
    }
}
