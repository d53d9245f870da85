/*
 * Moves the snake's head and lays the rest of the body along a trail of recorded head poses.
 * _positions holds up to numOfPositionsToMaintain samples, newest first. Each is stored with
 * MapGenerator's real offset added, and that offset is subtracted again when used.
 * PlayerController calls Move every physics step. Move places part i at i × pieceDistance back
 * along the trail and records a new sample once the head is more than positionThreshold from the
 * newest. AddTailPiece lengthens the body. ResetOrigin shifts all parts, the trail renderer and
 * the clouds horizontally and briefly pauses player collisions.
 */
using System.Linq;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[DisallowMultipleComponent]
public class SnakeMovement : MonoBehaviour
{
    /// <summary>
    /// One trail sample. speed is the ground factor at that moment, which PlayerController later
    /// folds into the current speed.
    /// </summary>
    public struct SnakePosition
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public float speed;
    }

    public List<Transform> BodyParts = new List<Transform>();
    [SerializeField] private float minDistance = 0.25f;
    public float speed = 1;
    [SerializeField] private float rotationSpeed = 50;
    [SerializeField] private PlayerController playerController;
    /// <summary>
    /// A float compared against the integer count. It rises by one per pickup.
    /// </summary>
    public float numOfPositionsToMaintain = 6;
    [SerializeField] private float positionThreshold = 0.5f;
    /// <summary>
    /// Trail distance between consecutive parts. With 0.3, part 3 sits 0.9 behind the head.
    /// </summary>
    [SerializeField] private float pieceDistance = 0.3f;
    [SerializeField] private GameObject playerPiece;
    public TrailShifter _trailShifter;

    public List<SnakePosition> _positions = new List<SnakePosition>();
    
    private SnakePosition SnakePositionInit(Vector3 position, Quaternion rotation, Vector3 scale, float speed) {
        SnakePosition sp = new SnakePosition();
        sp.position = position;
        sp.rotation = rotation;
        sp.scale = scale;
        sp.speed = speed;
        return sp;
    }
    // Use this for initialization
    void Start ()
    {
        // Seeds the trail with the starting pose. Move reads _positions[0], so at least one sample
        // is needed.
        AddPosition();
        UpdateColliders();
        if (SessionManager.Instance != null && SessionManager.Instance.ScreenshotMode) {
            foreach (var component in transform.GetComponentsInChildren<MeshRenderer>()) {
                component.enabled = false;
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
    }

    public void Move(float speed)
    {
        // Vector3.up acts as a marker meaning "move along the head's forward".
        Move(speed, Vector3.up);
    }

    /// <summary>
    /// Moves the head and lets the body follow its recorded path.
    /// </summary>
    /// <param name="speed">move speed</param>
    /// <param name="direction">direction</param>
    public void Move(float speed, Vector3 direction)
    {
        // The direction vector is not normalized, so its length scales the distance moved.
        BodyParts[0].Translate((direction == Vector3.up ? BodyParts[0].forward : direction) * speed * Time.smoothDeltaTime, Space.World);
            
        // The head turns toward the heading by at most rotationSpeed degrees per second.
        BodyParts[0].rotation = Quaternion.RotateTowards(BodyParts[0].rotation, Quaternion.LookRotation(playerController._direction, Vector3.up),
            rotationSpeed * Time.smoothDeltaTime);
        // Distance from the live head to the newest sample, measured with the offset included.
        float distance = (BodyParts[0].position + MapGenerator.Instance.GetRealOffset() - _positions[0].position).magnitude;
        float lerpCoef = distance / positionThreshold * 0.9f;
        // Running trail length from the head to the far end of the current segment.
        float historyDistance = distance;
        int currentHistoryPosition = 0;
        for (int i = 1; i < BodyParts.Count; i++)
        {
            float distanceFromHeadThisPiece = i * pieceDistance;
            Transform partTransform = BodyParts[i];
            // When a part's target lies beyond the trail covered so far, the loop adds the next
            // segment and retries the same part (i--).
            if (distanceFromHeadThisPiece > historyDistance)
            {
                // Once no further segment remains, this part and every later one keep last step's
                // transforms.
                if (currentHistoryPosition + 1 >= _positions.Count - 1) {
                    break;
                }
                currentHistoryPosition++;
                historyDistance += (_positions[currentHistoryPosition].position - _positions[currentHistoryPosition + 1].position).magnitude;
                i--;
            }
            else
            {
                // The first segment runs from the live head to the newest sample. For example,
                // with the head 0.2 away, a part 0.15 back gets a coefficient of 0.75.
                if (currentHistoryPosition == 0) {
                    float lerpCoefSnake = distanceFromHeadThisPiece / historyDistance;
                    partTransform.position = Vector3.Lerp(BodyParts[0].position, _positions[0].position - MapGenerator.Instance.GetRealOffset(), lerpCoefSnake);
                    partTransform.rotation = Quaternion.Lerp(BodyParts[0].rotation, _positions[0].rotation, lerpCoefSnake);
                    partTransform.localScale = Vector3.Lerp(BodyParts[0].localScale, _positions[0].scale, lerpCoefSnake);
                }
                else {
                    // With samples 0.5 apart, the head 0.2 from the newest and pieceDistance 0.3:
                    // part 1 advances to segment 1 and historyDistance becomes 0.7. The
                    // coefficient is 1 - (0.7 - 0.3) / 0.5 = 0.2, so the part sits 20% of the way
                    // from sample 0 to sample 1.
                    float lerpCoef2 = 1f - (historyDistance - distanceFromHeadThisPiece) / (_positions[currentHistoryPosition].position - _positions[currentHistoryPosition - 1].position).magnitude;
                    partTransform.position =
                        Vector3.Lerp(_positions[currentHistoryPosition - 1].position - MapGenerator.Instance.GetRealOffset(),
                            _positions[currentHistoryPosition].position - MapGenerator.Instance.GetRealOffset(), lerpCoef2);
                    partTransform.rotation =
                        Quaternion.Lerp(_positions[currentHistoryPosition - 1].rotation, _positions[currentHistoryPosition].rotation,
                            lerpCoef2);
                    partTransform.localScale = Vector3.Lerp(_positions[currentHistoryPosition - 1].scale, _positions[currentHistoryPosition].scale, lerpCoef2);
                }
            }
            
        }

        // A sample is recorded only after the parts are placed, so this step's layout used the
        // older trail.
        if (distance > positionThreshold)
        {
            AddPosition();
        }
    }

    public void ResetOrigin(Vector3 newPosition) {
        // Collisions pause for about 15 frames of the current frame time.
        playerController.ignoreCollisionUntil = Time.time + Time.deltaTime * 15;
        Vector3 delta = newPosition - BodyParts[0].position;
        // Only the horizontal shift is applied, so heights are kept. _positions is not changed
        // here.
        delta.y = 0;
        for (int i = 1; i < BodyParts.Count; ++i) {
            BodyParts[i].position += delta;
        }

        BodyParts[0].position += delta;
        if (_trailShifter != null) {
            _trailShifter.ShiftTrail(delta);
        }

        if (CloudManager.Instance != null) {
            CloudManager.Instance.ShiftPosition(delta);
        }
    }

    [Button]
    public void AddTailPiece()
    {
        // The new piece is cloned at the current last part's pose and parented to this object.
        var tailPiece = Instantiate(playerPiece, BodyParts.Last().position, BodyParts.Last().rotation);
        tailPiece.transform.SetParent(this.transform);
        BodyParts.Add(tailPiece.transform);
        UpdateColliders();
    }

    private void UpdateColliders()
    {
        // Enables the SphereCollider on parts 3, 5, 7 and so on. Parts 0 to 2 and even-numbered
        // parts keep their prefab setting. Running it again after each addition repeats the same
        // enables.
        for (int i = 3; i < BodyParts.Count; ++i) {
            if (i % 2 == 1) {
                BodyParts[i].gameObject.GetComponent<SphereCollider>().enabled = true;
            }
        }
    }

    void AddPosition()
    {
        // The newest sample goes in at index 0.
        _positions.Insert(0,
            SnakePositionInit(
                BodyParts[0].position + MapGenerator.Instance.GetRealOffset(), 
                BodyParts[0].rotation, 
                BodyParts[0].localScale, 
                playerController.lastSpeedModifier
            )
        );
        // Drops the oldest sample, one per call.
        if(_positions.Count > numOfPositionsToMaintain)
        {
            _positions.RemoveAt(_positions.Count - 1);
        }
    }

    void OnDrawGizmosSelected()
    {
        for (int i = 0; i < _positions.Count; i++)
        {
            // The offset is subtracted so the spheres draw in current world space.
            Gizmos.DrawSphere(_positions[i].position - MapGenerator.Instance.GetRealOffset(), 0.1f);
        }
    }
}
