/*
 * Two cooperating pieces of a racing setup. The first is a trigger volume: when something with a
 * Rigidbody enters it, it looks up the ProRacingAI on that body and respawns or teleports it. The
 * second is a serializable cross-section of a racing line: a point, a rotation, and left/right
 * distances to the track borders and walls. Its border, wall and center points are cached fields,
 * rebuilt by _ApplyChanges whenever a geometric value is set through a property. Displaced copies
 * slide the point sideways while the borders and walls stay where they are in world space.
 */
using UnityEngine;
using System.Collections.Generic;

#region BaseRespawnCollider.cs
[RequireComponent(typeof(Collider))]
public class BaseRespawnCollider : MonoBehaviour {
	
	/// <summary>
	/// When null, the car's own Respawn is used; otherwise the car is teleported to this
	/// transform's position and rotation.
	/// </summary>
	public Transform respawnTarget;
	
	public static string DEFAULT_GAME_OBJECT_NAME = "Respawn Collider";

	public static BaseRespawnCollider Create(Vector3 position, Quaternion rotation, Vector3 center, Vector3 size) {
        return Create(DEFAULT_GAME_OBJECT_NAME, position, rotation, center, size);
    }

	/// <summary>
	/// The box center and size are in local space, and the transform is placed after the components
	/// are added. The component type is resolved by the name "RespawnCollider" and cast to
	/// BaseRespawnCollider, so the resolved type must derive from it.
	/// </summary>
	public static BaseRespawnCollider Create(string name, Vector3 position, Quaternion rotation, Vector3 center, Vector3 size) {
		GameObject go = new GameObject(name);
		BoxCollider boxCollider = go.AddComponent<BoxCollider>();
		boxCollider.center = center;
		boxCollider.size = size;
		boxCollider.isTrigger = true;

		BaseRespawnCollider respawnCollider = (BaseRespawnCollider)go.AddComponent(TypeExtensions.SearchType("RespawnCollider", true));

		Transform transform = go.transform;
		transform.position = position;
		transform.rotation = rotation;

		return respawnCollider;
	}

	/// <summary>
	/// Forces trigger mode on whatever Collider is attached, so a collider left solid in the editor
	/// still reports entries through OnTriggerEnter.
	/// </summary>
	protected void Awake() {
		GetComponent<Collider>().isTrigger = true;
	}
	
	protected void OnTriggerEnter(Collider other) {
		_OnTriggerEnter(other);
	}
	
	protected void _OnTriggerEnter(Collider other) {
		Rigidbody rigidbody = other.GetComponent<Rigidbody>();
		// Starts on the entering collider's own object, then climbs the parent chain until a
		// Rigidbody is found, because a car's colliders can sit on child objects. If no ancestor
		// has one, rigidbody stays null.
		for (Transform parent = other.transform.parent; rigidbody == null && parent != null; parent = parent.parent) {
			rigidbody = parent.GetComponent<Rigidbody>();
		}

		ProRacingAI proRacingAI = ProRacingAI.GetProRacingAI(rigidbody);
		// Bodies without a ProRacingAI are ignored.
		if (proRacingAI != null) {
			if (respawnTarget == null) {
				proRacingAI.Respawn();
			} else {
				proRacingAI.Teleport(respawnTarget.position, respawnTarget.rotation);
			}
		}
	}
}
#endregion

#region RacingLineNode.cs
/// <summary>
/// Serialized, including the derived positions, so stored nodes come back with their cached
/// geometry and need no recomputation.
/// </summary>
[System.Serializable]
public class RacingLineNode {
	
	[SerializeField]
	protected Vector3 _position = Vector3.zero;
	/// <summary>
	/// Border and wall distances are measured from _position along the rotation's left and right
	/// axes; the property setters keep each wall at least 1.1 times its border distance.
	/// </summary>
	[SerializeField]
	protected float _leftBorderDistance = 10;
	[SerializeField]
	protected float _rightBorderDistance = 10;
	[SerializeField]
	protected float _leftWallDistance = 15.0f;
	[SerializeField]
	protected float _rightWallDistance = 15.0f;
	[SerializeField]
	protected float _banking = 0.0f;
	[SerializeField]
	protected Quaternion _rotation = Quaternion.identity;
	[SerializeField]
	protected float _maxSpeed = 30.0f;
	[SerializeField]
	protected bool _isCheckpoint;
	[SerializeField]
	protected float _trackWidth;
	[SerializeField]
	protected float _distanceBetweenWalls;
    /// <summary>
    /// Fraction of the track width lying left of _position, for example 0.25 for left 5 and right
    /// 15.
    /// </summary>
    [SerializeField]
    protected float _centerOffset = 0.5f;

    /// <summary>
    /// The cached fields below are written only by _ApplyChanges and the copy constructor.
    /// </summary>
    [SerializeField]
	protected Vector3 _centerPosition;
	[SerializeField]
	protected Vector3 _topBorderPosition;
	[SerializeField]
	protected Vector3 _bottomBorderPosition;
	[SerializeField]
	protected Vector3 _leftBorderPosition;
	[SerializeField]
	protected Vector3 _rightBorderPosition;
	[SerializeField]
	protected Vector3 _topWallPosition;
	[SerializeField]
	protected Vector3 _bottomWallPosition;
	[SerializeField]
	protected Vector3 _leftWallPosition;
	[SerializeField]
	protected Vector3 _rightWallPosition;
	
	/// <summary>
	/// Uses an identity rotation and a max speed of 100, not the field default of 30.
	/// </summary>
	public RacingLineNode(
		Vector3 position,
		float leftBorderDistance,
		float rightBorderDistance,
		float leftWallDistance,
		float rightWallDistance,
		float banking,
		bool isCheckpoint) : this(position, Quaternion.identity, leftBorderDistance, rightBorderDistance, leftWallDistance, rightWallDistance, banking, 100.0f, isCheckpoint) {}

	/// <summary>
	/// Assigns the fields directly, so the setters' minimum and wall-ratio clamps are not applied
	/// to constructor arguments; the derived geometry is built once at the end.
	/// </summary>
	public RacingLineNode(
		Vector3 position,
		Quaternion rotation,
		float leftBorderDistance,
		float rightBorderDistance,
		float leftWallDistance,
		float rightWallDistance,
		float banking,
		float maxSpeed,
		bool isCheckpoint)
	{
		_position = new Vector3(position.x, position.y, position.z);
		_rotation = new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
		_leftBorderDistance = leftBorderDistance;
		_rightBorderDistance = rightBorderDistance;
		_leftWallDistance = leftWallDistance;
		_rightWallDistance = rightWallDistance;
		_banking = banking;
		_maxSpeed = maxSpeed;
		_isCheckpoint = isCheckpoint;
		
		_ApplyChanges();
	}

	/// <summary>
	/// Copies the cached geometry instead of recomputing it, so the copy matches the source
	/// exactly.
	/// </summary>
	public RacingLineNode(RacingLineNode other) {
		Vector3 position = other._position;
		Quaternion rotation = other._rotation;
		_position = new Vector3(position.x, position.y, position.z);
		_rotation = new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);
		_leftBorderDistance = other._leftBorderDistance;
		_rightBorderDistance = other._rightBorderDistance;
		_leftWallDistance = other._leftWallDistance;
		_rightWallDistance = other._rightWallDistance;
		_banking = other._banking;
		_maxSpeed = other._maxSpeed;
		_isCheckpoint = other._isCheckpoint;
		_distanceBetweenWalls = other._distanceBetweenWalls;
		_trackWidth = other._trackWidth;
		_centerOffset = other._centerOffset;
		_centerPosition = other._centerPosition;
		_topBorderPosition = other._topBorderPosition;	
		_bottomBorderPosition = other._bottomBorderPosition;	
		_leftBorderPosition = other._leftBorderPosition;	
		_rightBorderPosition = other._rightBorderPosition;			
		_topWallPosition = other._topWallPosition;		
		_bottomWallPosition = other._bottomWallPosition;		
		_leftWallPosition = other._leftWallPosition;		
		_rightWallPosition = other._rightWallPosition;
	}

	public Vector3 position {
		get {
			return _position;
		}
		set {
			_position = value;
			
			_ApplyChanges();
		}
	}
	
	public float leftBorderDistance {
		get {
			return _leftBorderDistance;
		}
		set {
			_leftBorderDistance = value;
			// Border distances have a floor of 0.1, and the wall is pushed outward if needed: a
			// border of 20 with a wall of 15 moves the wall to 22.
			if (_leftBorderDistance < 0.1f) _leftBorderDistance = 0.1f;
			if (_leftWallDistance < 1.1f * _leftBorderDistance) _leftWallDistance = 1.1f * _leftBorderDistance;
			
			_ApplyChanges();
		}
	}
	
	public float rightBorderDistance {
		get {
			return _rightBorderDistance;
		}
		set {
			_rightBorderDistance = value;
			if (_rightBorderDistance < 0.1f) _rightBorderDistance = 0.1f;
			if (_rightWallDistance < 1.1f * _rightBorderDistance) _rightWallDistance = 1.1f * _rightBorderDistance;
			
			_ApplyChanges();
		}
	}
	
	public float leftWallDistance {
		get {
			return _leftWallDistance;
		}
		set {
			_leftWallDistance = value;
			if (_leftWallDistance < 0.1f) _leftWallDistance = 0.1f;
			// A wall cannot be set inside 1.1 times its border: with a border of 10, setting 5
			// yields 11.
			if (_leftWallDistance < 1.1f * _leftBorderDistance) _leftWallDistance = 1.1f * _leftBorderDistance;
			
			_ApplyChanges();
		}
	}
	
	public float rightWallDistance {
		get {
			return _rightWallDistance;
		}
		set {
			_rightWallDistance = value;
			if (_rightWallDistance < 0.1f) _rightWallDistance = 0.1f;
			if (_rightWallDistance < 1.1f * _rightBorderDistance) _rightWallDistance = 1.1f * _rightBorderDistance;
			
			_ApplyChanges();
		}
	}
	
	public float banking {
		get {
			return _banking;
		}
		set {
			_banking = value;
			
			_ApplyChanges();
		}
	}
	
	/// <summary>
	/// Checkpoint and speed do not affect geometry, so their setters skip recomputation.
	/// </summary>
	public bool isCheckpoint {
		get {
			return _isCheckpoint;
		}
		set {
			_isCheckpoint = value;
		}
	}
	
	public Vector3 centerPosition {
		get {
			return _centerPosition;
		}
	}
	
	public Vector3 topBorderPosition {
		get {
			return _topBorderPosition;
		}
	}
	
	public Vector3 bottomBorderPosition {
		get {
			return _bottomBorderPosition;
		}
	}
	
	public Vector3 leftBorderPosition {
		get {
			return _leftBorderPosition;
		}
	}
	
	public Vector3 rightBorderPosition {
		get {
			return _rightBorderPosition;
		}
	}
	
	public Vector3 topWallPosition {
		get {
			return _topWallPosition;
		}
	}
	
	public Vector3 bottomWallPosition {
		get {
			return _bottomWallPosition;
		}
	}
	
	public Vector3 leftWallPosition {
		get {
			return _leftWallPosition;
		}
	}
	
	public Vector3 rightWallPosition {
		get {
			return _rightWallPosition;
		}
	}
	
	public float trackWidth {
		get {
			return _trackWidth;
		}
	}
	
	public float distanceBetweenWalls {
		get {
			return _distanceBetweenWalls;
		}
	}
	
	public float maxSpeed {
		get {
			return _maxSpeed;
		}
		set {
			_maxSpeed = value;
		}
	}
	
	public Quaternion rotation {
		get {
			return _rotation;
		}
		set {
			_rotation = value;
			
			_ApplyChanges();
		}
	}
	
	public RacingLineNode GetCenteredNode() {
		return GetDisplacedNode(0.5f);
	}

	/// <summary>
	/// Places the copy's point between the original borders and rebalances its distances so that
	/// the borders and walls keep their world positions. Example: left 10, right 10, percentage
	/// 0.25. The new point is 5 from the left border, so delta is 5. This gives left border 5 and
	/// right border 15, and both walls shift by the same 5.
	/// </summary>
	public RacingLineNode GetDisplacedNode(float leftRightPercentage) {
		RacingLineNode racingLineNode = new RacingLineNode(this);
		float leftRightPercentageClamped = Mathf.Clamp01(leftRightPercentage);
		racingLineNode._position = (1.0f - leftRightPercentageClamped) * leftBorderPosition + leftRightPercentageClamped * rightBorderPosition;
		// Vector3.Distance is unsigned, which is fine here because the clamped point always lies
		// on the segment between the borders.
		float delta = racingLineNode.leftBorderDistance - Vector3.Distance(leftBorderPosition, racingLineNode.position);
		racingLineNode._leftBorderDistance -= delta;
		racingLineNode._leftWallDistance -= delta;
		racingLineNode._rightBorderDistance += delta;
		racingLineNode._rightWallDistance += delta;
		racingLineNode._ApplyChanges();
		return racingLineNode;
	}

    public float GetNodeDisplacement() {
        return _centerOffset;
    }

    /// <summary>
    /// Projects the point onto the node's right axis, measured from the left border, then divides
    /// by the track width. The result is 0 at the left border and 1 at the right, and goes outside
    /// that range beyond the borders.
    /// </summary>
    public float GetDisplacement(Vector3 point) {
        float width = Vector3.Dot(point - _leftBorderPosition, rotation * Vector3.right);
        return width / _trackWidth;
    }
	
	/// <summary>
	/// Widths are computed first because the offset and the top/bottom points use them, and borders
	/// before center because the center is their midpoint. The center equals _position only when
	/// the left and right distances match; with left 5 and right 15 it lies 5 to the right.
	/// </summary>
	protected void _ApplyChanges() {
		_distanceBetweenWalls = _leftWallDistance + _rightWallDistance;
		_trackWidth = _leftBorderDistance + _rightBorderDistance;
        _centerOffset = _leftBorderDistance / _trackWidth;
		
		_leftBorderPosition = _position + _rotation * Vector3.left * _leftBorderDistance;
		_rightBorderPosition = _position + _rotation * Vector3.right * _rightBorderDistance;
		
		_centerPosition = 0.5f * (_leftBorderPosition + _rightBorderPosition);
		
		// Top and bottom points sit half the width (or wall spacing) along the node's up axis,
		// giving a square cross-section around the center.
		_topBorderPosition = _centerPosition + _rotation * Vector3.up * 0.5f * _trackWidth;
		_bottomBorderPosition = _centerPosition + _rotation * Vector3.down * 0.5f * _trackWidth;
		
		_topWallPosition = _centerPosition + _rotation * Vector3.up * 0.5f * _distanceBetweenWalls;
		_bottomWallPosition = _centerPosition + _rotation * Vector3.down * 0.5f * _distanceBetweenWalls;
		_leftWallPosition = _position + _rotation * Vector3.left * _leftWallDistance;
		_rightWallPosition = _position + _rotation * Vector3.right * _rightWallDistance;
	}
	
	/// <summary>
	/// Replaces each list slot with a new centered node; the old node objects are left unchanged
	/// for anyone else holding them. A null list is ignored.
	/// </summary>
	public static void CenterNodes(List<RacingLineNode> nodes) {
		if (nodes != null) {
			for (int k = 0; k < nodes.Count; k++) {
				nodes[k] = nodes[k].GetCenteredNode();
			}
		}
	}
}
#endregion
