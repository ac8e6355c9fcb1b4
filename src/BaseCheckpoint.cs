/*
 * Builds and runs trigger-box checkpoints that report vehicles entering them to a shared
 * checkpoint manager. Create makes a new object with a trigger BoxCollider at the given pose and
 * adds the component type found under the name "Checkpoint". On entry, the nearest Rigidbody up
 * the other collider's hierarchy is mapped to a vehicle and registered with
 * BaseCheckpointManager.instance.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class BaseCheckpoint : MonoBehaviour {
    public static string DEFAULT_GAME_OBJECT_NAME = "Checkpoint";

    public static BaseCheckpoint Create(Vector3 position, Quaternion rotation, Vector3 center, Vector3 size) {
        return Create(DEFAULT_GAME_OBJECT_NAME, position, rotation, center, size);
    }

    public static BaseCheckpoint Create(string name, Vector3 position, Quaternion rotation, Vector3 center, Vector3 size) {
        GameObject checkpointObject = new GameObject(name);
        BoxCollider checkpointCollider = checkpointObject.AddComponent<BoxCollider>();
        checkpointCollider.center = center;
        checkpointCollider.size = size;
        checkpointCollider.isTrigger = true;
        // The found type is cast, so it must derive from BaseCheckpoint.
        BaseCheckpoint checkpoint = (BaseCheckpoint)checkpointObject.AddComponent(TypeExtensions.SearchType("Checkpoint", true));
        Transform checkpointTransform = checkpointObject.transform;
        checkpointTransform.position = position;
        checkpointTransform.rotation = rotation;
        return checkpoint;
    }

    protected void Awake() {
        // Makes hand-placed colliders triggers so OnTriggerEnter fires instead of a physical
        // collision.
        GetComponent<Collider>().isTrigger = true;
    }

    protected void OnTriggerEnter(Collider other) {
        _OnTriggerEnter(other);
    }

    protected void _OnTriggerEnter(Collider other) {
        Rigidbody attachedRigidbody = other.GetComponent<Rigidbody>();
        Transform checkedTransform = other.transform.parent;
        // Climbs parents until a Rigidbody appears, so a child collider such as a wheel resolves
        // to the body's Rigidbody; at the root it stays null.
        while (attachedRigidbody == null && checkedTransform != null) {
            attachedRigidbody = checkedTransform.GetComponent<Rigidbody>();
            checkedTransform = checkedTransform.parent;
        }
        VehicleInterface vehicle = ProRacingAI.GetVehicleInterface(attachedRigidbody);
        Collider checkpointCollider = GetComponent<Collider>();
        // Objects that map to no vehicle are ignored.
        if (checkpointCollider != null && vehicle != null) {
            BaseCheckpointManager.instance.RegisterCheckpoint(vehicle, checkpointCollider);
        }
    }
}
