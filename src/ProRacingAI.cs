/*
 * Produces throttle, brake, steering and pitch for one vehicle, either from AI that follows
 * precomputed racing lines or from player devices, and then applies shared speed limiting, respawn
 * and out-of-track checks. _Init must run first: it binds the rigidbody, loads racing lines from
 * text assets through BaseRacingLine.FromJson or from the scene, and caches tagged obstacles. Each
 * _GetInput call then turns the car's position into a lap fraction through the current line's KD
 * tree, picks a look-ahead target and shifts it sideways around other vehicles and obstacles. It
 * fills the vehicleInformation snapshot that every later stage reads. Progress is kept in
 * _trackPercentage and _previousTrackPercentage, where -1 means no sample, and _Teleport resets
 * both.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Marked serializable so an owning component can hold it as a field and keep its public settings
/// and the chosen line index; the lists, transform and rigidbody are filled only when _Init runs.
/// </summary>
[System.Serializable]
public class ProRacingAI
{
    public enum VehicleType { AIControlledVehicle, PlayerControlledVehicle }
    public VehicleType vehicleType = VehicleType.AIControlledVehicle;
    /// <summary>
    /// When null or empty, _Init uses every BaseRacingLine found in the scene instead; otherwise
    /// each asset becomes a new GameObject holding one line, in array order.
    /// </summary>
    public TextAsset[] racingLineFiles;
    [SerializeField]
    protected int _currentRacingLine;
    public CommonParameters commonParameters;
    public PlayerParameters playerParameters;
    public AIParameters aiParameters;
    /// <summary>
    /// Rebuilt by _Init with one entry per racing line, each holding the line, its node list, KD
    /// tree and step; null until the first _Init.
    /// </summary>
    protected List<RacingLineInformation> racingLineInformation;
    protected Transform transform;
    protected Rigidbody rigidbody;
    /// <summary>
    /// Seconds of _GetInput time since _Init, used only to blend the race start behaviour;
    /// teleports and respawns leave it running.
    /// </summary>
    protected float timeSinceRaceStart = 0f;
    /// <summary>
    /// timeStuck and timeWrongWay grow while their condition holds in CheckRespawn and drop to zero
    /// as soon as it does not; _Teleport also zeroes them.
    /// </summary>
    protected float timeStuck = 0f;
    protected float timeWrongWay = 0f;
    /// <summary>
    /// Non-zero while a crash recovery maneuver runs; the test in _GetInput keeps the maneuver
    /// going until this passes aiParameters.crashRecovery.time.
    /// </summary>
    protected float timeCrashRecovery = 0f;
    /// <summary>
    /// Phase in degrees, kept between 0 and the spacing between rays, that rotates the raycast fan
    /// a little each frame.
    /// </summary>
    protected float sweepingAngle = 0f;
    protected bool _isOutOfTrack;
    protected float _racingLineDistance;
    protected float _driftingTime;
    protected float _trackPercentage;
    /// <summary>
    /// A negative value means no valid sample. It turns off the shortcut guard and the progress
    /// speed estimate, and makes _Respawn use the nearest node.
    /// </summary>
    protected float _previousTrackPercentage = -1;
    /// <summary>
    /// Position at the previous _GetInput call, the base for the velocity taken from the change in
    /// position.
    /// </summary>
    protected Vector3 lastPosition = Vector3.zero;
    protected Vector3 originalPosition;
    protected Quaternion originalRotation;
    protected float lastFixedTime;
    /// <summary>
    /// Output of the previous smoothed frame; null means the next smoothed frame only records the
    /// input without filtering it.
    /// </summary>
    protected InputParameters previousInput;
    /// <summary>
    /// Colliders of objects carrying the obstacle tag, gathered once in _Init; objects tagged later
    /// are not seen until _Init runs again.
    /// </summary>
    protected List<Collider> detectedObstacles = new List<Collider>();
    /// <summary>
    /// GameObjects created for racing lines loaded from files, kept so the next _Init can destroy
    /// them.
    /// </summary>
    protected List<GameObject> racingLineObjects = new List<GameObject>();
    /// <summary>
    /// Lateral shift applied to the target, as a fraction of track width. It persists across frames
    /// and moves toward the wanted shift at a limited rate.
    /// </summary>
    protected float currentDisplacementOffset;
    protected float currentSpeedOffset;
    /// <summary>
    /// Per-frame snapshot written by CalculateVehicleInformation and read by every later stage.
    /// Other vehicles also read its dt in their distance avoidance.
    /// </summary>
    protected VehicleInformation vehicleInformation = new VehicleInformation();
    public int currentRacingLine
    {
        get
        {
            return _currentRacingLine;
        }
        set
        {
            // With no lines loaded the index becomes -1, so nodes, nodeTree and racingLine return
            // null and step returns 0. Otherwise it is clamped: 7 with three lines gives 2, and -3
            // gives 0.
            _currentRacingLine = -1;
            if (racingLineInformation != null && racingLineInformation.Count > 0)
            {
                _currentRacingLine = Mathf.Clamp(value, 0, racingLineInformation.Count - 1);
            }
            // Ensure a fresh start when the racing line changes
            _previousTrackPercentage = -1f;
        }
    }
    public float speed
    {
        get
        {
            // CheckRespawn and CheckSpeedLimiter convert this with 5/18 and 18/5 against km/h
            // settings, so it is treated as metres per second.
            return vehicleInformation.currentSpeed;
        }
    }
    public float driftingTime
    {
        get
        {
            // Seconds of continuous drifting, reset to zero whenever CheckDrifting sees no drift
            // or drifting is disabled.
            return _driftingTime;
        }
    }
    public bool isOutOfTrack
    {
        get
        {
            // Set by CheckOutOfTrack at the end of each full _GetInput, from that frame's
            // snapshot.
            return _isOutOfTrack;
        }
    }
    public BaseRacingLine racingLine
    {
        get
        {
            return _GetRacingLine(currentRacingLine);
        }
    }
    public float racingLineDistance
    {
        get
        {
            // Straight-line distance from the car to its current racing line node, as of the last
            // CheckOutOfTrack.
            return _racingLineDistance;
        }
    }
    public float trackPercentage
    {
        get
        {
            // Lap fraction of the current line, stored at the end of _GetInput; -1 after a
            // teleport until the next full call.
            return _trackPercentage;
        }
    }
    protected List<RacingLineNode> nodes
    {
        get
        {
            // Every per-line accessor guards the index the same way, so an invalid or -1 index
            // yields null or 0 rather than throwing.
            if (racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].nodes;
            }
            return null;
        }
    }
    protected KDTree nodeTree
    {
        get
        {
            if (racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                return racingLineInformation[currentRacingLine].nodeTree;
            }
            return null;
        }
    }
    protected float step
    {
        get
        {
            if (racingLineInformation != null && currentRacingLine >= 0 && currentRacingLine < racingLineInformation.Count)
            {
                // Lap fraction covered per node index, so a node index times step gives its
                // progress.
                return racingLineInformation[currentRacingLine].step;
            }
            return 0f;
        }
    }
    protected float trackLength
    {
        get
        {
            BaseRacingLine currentLine = racingLine;
            if (currentLine != null)
            {
                return currentLine.trackLength;
            }
            return 0f;
        }
    }
    /// <summary>
    /// The public methods forward to the protected underscore methods below. Most of those are
    /// virtual, so a subclass can replace one stage while callers keep this API.
    /// </summary>
    public float CalculateTrackPercentage(Vector3 position)
    {
        return _CalculateTrackPercentage(position);
    }
    /// <summary>
    /// Unlike the single-argument form, this one applies the shortcut guard against the stored
    /// progress, so it is meant for this car's own position only.
    /// </summary>
    public float CalculateTrackPercentage(Vector3 position, Vector3 velocity, float dt)
    {
        return _CalculateTrackPercentage(position, velocity, dt);
    }
    public void Draw()
    {
        // Draws with Gizmos, which only appear when called from a gizmo callback such as
        // OnDrawGizmos.
        _Draw();
    }
    public int CountRacingLines()
    {
        // Returns -1 before the first Init has created the list.
        return _CountRacingLines();
    }
    public void GetInput(ProRacingAI.InputParameters input)
    {
        // Fills input in place. It should run once per physics step, because the time step is
        // derived from Time.fixedTime.
        _GetInput(input);
    }
    public BaseRacingLine GetRacingLine(int index)
    {
        return _GetRacingLine(index);
    }
    public int IndexOfRacingLine(BaseRacingLine r)
    {
        return _IndexOfRacingLine(r);
    }
    public void Init(Rigidbody r)
    {
        // Must run before GetInput, because it sets the transform and loads the racing lines that
        // every other stage relies on.
        _Init(r);
    }
    public void InsertRacingLine(int index, BaseRacingLine r)
    {
        _InsertRacingLine(index, r);
    }
    public void RemoveRacingLine(int index)
    {
        _RemoveRacingLine(index);
    }
    public void RemoveRacingLine(BaseRacingLine r)
    {
        _RemoveRacingLine(r);
    }
    public void Respawn()
    {
        _Respawn();
    }
    public void Restart()
    {
        _Restart();
    }
    public void Teleport(Vector3 position, Quaternion rotation)
    {
        // Stops the body by passing zero linear and angular velocity.
        _Teleport(position, rotation, Vector3.zero, Vector3.zero);
    }
    public void Teleport(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity)
    {
        _Teleport(position, rotation, velocity, angularVelocity);
    }
    /// <summary>
    /// Virtual Functions
    /// </summary>
    protected float _CalculateTrackPercentage(Vector3 position)
    {
        // Any position, such as an obstacle's, is placed by its nearest node alone: the shortcut
        // guard only holds for this car's own progress.
        return nodeTree.FindNearest(position) * step;
    }
    /// <summary>
    /// Maps the position to progress by its nearest node: node index 250 with step 0.002 gives 0.5.
    /// It needs nodeTree, so a racing line must be selected.
    /// </summary>
    protected virtual float _CalculateTrackPercentage(Vector3 position, Vector3 velocity, float dt)
    {
        int index = nodeTree.FindNearest(position);
        float newTrackPercentage = index * step;
        // With no stored sample, as after a teleport or a change of line, the nearest node result
        // is taken as it is.
        if (_previousTrackPercentage >= 0)
        {
            float jump = Mathf.Abs(newTrackPercentage - _previousTrackPercentage);
            // Mathf.Min(jump, 1 - jump) gives the shorter way round the loop, so crossing the start
            // line from about 0.99 to 0.01 is not mistaken for a shortcut.
            if (!commonParameters.respawn.allowShortcuts && Mathf.Min(jump, 1 - jump) > 0.1f)
            {
                // The estimate advances the stored progress by the distance covered in this step.
                // For example, stored 0.30 and nearest node 0.55 give a jump of 0.25; at 50 m/s
                // with dt 0.02 on a 2000 m line the result is 0.30 + 1/2000 = 0.3005.
                newTrackPercentage = _previousTrackPercentage + velocity.magnitude * dt / trackLength;
            }
        }
        return newTrackPercentage;
    }
    protected virtual void CalculateVehicleInformation(RacingLineNode currentNode, Vector3 destinationPosition, float destinationMaxSpeed, Vector3 velocity, float banking, float dt)
    {
        // Gathers every quantity later stages need from the transform, the current node and the
        // target, so Drive, the avoidance methods and the checks all work from one consistent
        // frame.
        vehicleInformation.vehiclePosition = transform.position;
        vehicleInformation.vehicleRotation = transform.rotation;
        vehicleInformation.dt = dt;
        vehicleInformation.banking = banking;
        vehicleInformation.velocity = velocity;
        vehicleInformation.currentNodePosition = currentNode.position;
        vehicleInformation.currentNodeRotation = currentNode.rotation;
        vehicleInformation.destinationPosition = destinationPosition;
        vehicleInformation.destinationMaxSpeed = destinationMaxSpeed;
        vehicleInformation.leftBorderPosition = currentNode.leftBorderPosition;
        vehicleInformation.rightBorderPosition = currentNode.rightBorderPosition;
        vehicleInformation.leftWallPosition = currentNode.leftWallPosition;
        vehicleInformation.rightWallPosition = currentNode.rightWallPosition;
        // In 2D mode for ground vehicles, every height is set to the car's own height and both
        // rotations keep only their heading. Angles and border distances then ignore slopes and
        // banking of the line.
        if (!commonParameters.flyingVehicle && commonParameters.distance == CommonParameters.Distance.Distance2D)
        {
            vehicleInformation.velocity.y = 0f;
            vehicleInformation.currentNodePosition.y = vehicleInformation.vehiclePosition.y;
            vehicleInformation.destinationPosition.y = vehicleInformation.vehiclePosition.y;
            vehicleInformation.leftBorderPosition.y = vehicleInformation.vehiclePosition.y;
            vehicleInformation.rightBorderPosition.y = vehicleInformation.vehiclePosition.y;
            vehicleInformation.leftWallPosition.y = vehicleInformation.vehiclePosition.y;
            vehicleInformation.rightWallPosition.y = vehicleInformation.vehiclePosition.y;
            Vector3 forward = transform.forward;
            vehicleInformation.vehicleRotation = Quaternion.LookRotation(new Vector3(forward.x, 0f, forward.z));
            forward = vehicleInformation.currentNodeRotation * Vector3.forward;
            vehicleInformation.currentNodeRotation = Quaternion.LookRotation(new Vector3(forward.x, 0f, forward.z));
        }
        // Border and wall vectors run from the current node to each edge, so their lengths are the
        // half widths on each side, which CheckOutOfTrack, CheckRespawn and
        // DoTrackBordersAvoidance compare with the car's distance from the node.
        vehicleInformation.leftBorderDirection = vehicleInformation.leftBorderPosition - vehicleInformation.currentNodePosition;
        vehicleInformation.rightBorderDirection = vehicleInformation.rightBorderPosition - vehicleInformation.currentNodePosition;
        vehicleInformation.leftWallDirection = vehicleInformation.leftWallPosition - vehicleInformation.currentNodePosition;
        vehicleInformation.rightWallDirection = vehicleInformation.rightWallPosition - vehicleInformation.currentNodePosition;
        vehicleInformation.leftBorderDistance = vehicleInformation.leftBorderDirection.magnitude;
        vehicleInformation.rightBorderDistance = vehicleInformation.rightBorderDirection.magnitude;
        vehicleInformation.leftWallDistance = vehicleInformation.leftWallDirection.magnitude;
        vehicleInformation.rightWallDistance = vehicleInformation.rightWallDirection.magnitude;
        vehicleInformation.forwardDirection = vehicleInformation.vehicleRotation * Vector3.forward;
        vehicleInformation.rightDirection = vehicleInformation.vehicleRotation * Vector3.right;
        vehicleInformation.upwardDirection = vehicleInformation.vehicleRotation * Vector3.up;
        vehicleInformation.currentNodeForward = vehicleInformation.currentNodeRotation * Vector3.forward;
        vehicleInformation.currentNodeUpVector = vehicleInformation.currentNodeRotation * Vector3.up;
        vehicleInformation.targetDirection = vehicleInformation.destinationPosition - vehicleInformation.vehiclePosition;
        // Signed angle, measured around the car's up axis, from the heading to the target. Later
        // code compares its size with 90 and uses its sign for the turn direction.
        vehicleInformation.steeringAngle = MathHelper.GetAngle(vehicleInformation.forwardDirection, vehicleInformation.targetDirection, vehicleInformation.upwardDirection);
        if (commonParameters.flyingVehicle)
        {
            // Pitch is computed around the car's right axis only for flying vehicles; for other
            // vehicles pitchAngle keeps whatever value it already had.
            vehicleInformation.pitchAngle = MathHelper.GetAngle(vehicleInformation.forwardDirection, vehicleInformation.targetDirection, vehicleInformation.rightDirection);
        }
        vehicleInformation.currentNodeDirection = vehicleInformation.currentNodePosition - vehicleInformation.vehiclePosition;
        vehicleInformation.currentNodeDistance = vehicleInformation.currentNodeDirection.magnitude;
        // Angle between the node's forward and the vector from the node to the car. Its sign tells
        // which side the car is on, and the code treats negative as the left side.
        vehicleInformation.currentNodeAngle = MathHelper.GetAngle(vehicleInformation.currentNodeForward, -vehicleInformation.currentNodeDirection, vehicleInformation.currentNodeUpVector);
    }
    protected virtual void CheckOutOfTrack()
    {
        _racingLineDistance = vehicleInformation.currentNodeDistance;
        // The car counts as out of track when its distance from the node exceeds the border half
        // width on the side it is on, for example 6 units from the node on the left where the left
        // border lies 5 units away.
        _isOutOfTrack = (vehicleInformation.currentNodeAngle < 0 && vehicleInformation.currentNodeDistance > vehicleInformation.leftBorderDistance) || (vehicleInformation.currentNodeAngle > 0 && vehicleInformation.currentNodeDistance > vehicleInformation.rightBorderDistance);
    }
    protected virtual void CheckRespawn()
    {
        // maxRespawnSpeed is in km/h, and 5/18 turns it into the units of currentSpeed: 18 km/h
        // becomes 5.
        if (commonParameters.respawn.respawnOnStuck && vehicleInformation.currentSpeed < commonParameters.respawn.maxRespawnSpeed * 5f / 18f)
        {
            timeStuck += vehicleInformation.dt;
        }
        else
        {
            timeStuck = 0;
        }
        // A target more than 90 degrees from the heading, in yaw or, for flying vehicles, in
        // pitch, counts as driving the wrong way.
        if (commonParameters.respawn.respawnOnWrongWay && (Mathf.Abs(vehicleInformation.steeringAngle) > 90f || (commonParameters.flyingVehicle && Mathf.Abs(vehicleInformation.pitchAngle) > 90f)))
        {
            timeWrongWay += vehicleInformation.dt;
        }
        else
        {
            timeWrongWay = 0;
        }
        // Stuck and wrong-way respawns wait for their timers, but passing the wall half width
        // respawns at once on the first frame it happens.
        if ((commonParameters.respawn.respawnOnStuck && timeStuck > commonParameters.respawn.timeStuckTillRespawn) 
        || (commonParameters.respawn.respawnOnWrongWay && timeWrongWay > commonParameters.respawn.timeWrongWayTillRespawn)
        || (commonParameters.respawn.respawnOutOfLimits && ((vehicleInformation.currentNodeAngle < 0 && vehicleInformation.currentNodeDistance > vehicleInformation.leftWallDistance) || (vehicleInformation.currentNodeAngle > 0 && vehicleInformation.currentNodeDistance > vehicleInformation.rightWallDistance))))
        {
            // Respawn the car
            _Respawn();
        }
    }
    // Checks the speed limiter
    protected virtual void CheckSpeedLimiter(ProRacingAI.InputParameters input)
    {
        // Applies to player and AI vehicles alike, since _GetInput calls it after the AI stages.
        if (commonParameters.speedLimiter != null && commonParameters.speedLimiter.active)
        {
            // currentSpeed times 18/5 gives km/h, the unit of maxSpeed.
            if(vehicleInformation.currentSpeed*18f/5f > commonParameters.speedLimiter.maxSpeed)
            {
                // Throttle falls and brake rises by dt/activationTime per frame while over the
                // limit; with activationTime 0.5 and dt 0.02 that is 0.04 per frame, a full swing
                // in 25 frames.
                input.throttle -= vehicleInformation.dt/commonParameters.speedLimiter.activationTime;
                input.brake += vehicleInformation.dt/commonParameters.speedLimiter.activationTime;
                input.throttle = Mathf.Clamp01(input.throttle);
                input.brake = Mathf.Clamp01(input.brake);
            }
        }
    }
    protected virtual void _Draw()
    {
        // Draw the racing line
        if (racingLine != null && nodes != null && nodes.Count > 0)
        {
                Gizmos.color = Color.cyan;
                int count = nodes.Count;
                // 3D mode draws the line as stored; other modes draw it at the car's height to
                // match the flattened values in vehicleInformation.
                if (commonParameters.distance == CommonParameters.Distance.Distance3D)
                {
                    for (int i = 0; i < count - 1; i++)
                    {
                        Gizmos.DrawLine(nodes[i].position, nodes[i + 1].position);
                    }
                }
                else
                {
                    Vector3 previousPoint;
                    Vector3 point = nodes[0].position;
                    point.y = vehicleInformation.vehiclePosition.y;
                    for (int i = 1; i < count; i++)
                    {
                        previousPoint = point;
                        point = nodes[i].position;
                        point.y = vehicleInformation.vehiclePosition.y;
                        Gizmos.DrawLine(previousPoint, point);
                    }
                }

                // Draw the destination node
                Gizmos.color = Color.red;
                // The destination and current node lines use the last snapshot, so they lag by one
                // frame when this is drawn before _GetInput runs.
                Gizmos.DrawLine(vehicleInformation.vehiclePosition, vehicleInformation.destinationPosition);

                // Draw the current node
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(vehicleInformation.vehiclePosition, vehicleInformation.currentNodePosition);
        }
    }
    protected virtual int _CountRacingLines()
    {
        if (racingLineInformation != null)
        {
            return racingLineInformation.Count;
        }
        return -1;
    }
    protected void _GetInput(ProRacingAI.InputParameters input)
    {
        // Check player input
        if (vehicleType == VehicleType.PlayerControlledVehicle)
        {
            // Player input is read first and then passes through the same mode, limiter and
            // respawn stages as AI input; the AI stages below are skipped for players.
            ProcessPlayerInput(input);
        }
        if (nodeTree == null)
        {
            // Without a selected line nothing else runs, so player input stays as read and AI
            // input is left unchanged.
            return;
        }
        // The time step is the change in Time.fixedTime since the last call, which assumes one
        // call per physics step.
        float dt = Time.fixedTime - lastFixedTime;
        lastFixedTime = Time.fixedTime;
        timeSinceRaceStart += dt;
        // The velocity comes from the change in position, not from rigidbody.velocity; _Teleport
        // resets lastPosition so that a jump does not show up as speed.
        Vector3 velocity = (transform.position - lastPosition) / dt;
        lastPosition = transform.position;
        // The local trackPercentage hides the property; the property still holds the previous
        // frame's value until the end of this method.
        float trackPercentage = CalculateTrackPercentage(transform.position, velocity, dt);
        RacingLineNode currentNode = racingLine.GetNode(trackPercentage);
        BehaviourParameters behaviour = CalculateBehaviourParameters(trackPercentage);
        
        // The target lies lookAhead lap fraction ahead of the car, e.g. 0.40 with a look-ahead of
        // 0.02 targets 0.42.
        float destinationTrackPercentage = trackPercentage + behaviour.lookAhead;
        RacingLineNode destinationNode = racingLine.GetNode(destinationTrackPercentage);
        // Distance avoidance may move the target sideways and lower its max speed before the
        // snapshot is built from it.
        RacingLineNode targetNode = DoDistanceCollisionAvoidance(currentNode, destinationNode);
        
        CalculateVehicleInformation(currentNode, targetNode.position, targetNode.maxSpeed, velocity, currentNode.banking, dt);
        // In these modes all outputs are zeroed and the method returns early, skipping the speed
        // limiter, respawn and out-of-track checks and the progress update.
        if (commonParameters.vehicleMode == CommonParameters.VehicleMode.BrakesOn || commonParameters.vehicleMode == CommonParameters.VehicleMode.RevsUp || commonParameters.vehicleMode == CommonParameters.VehicleMode.Off)
        {
            input.throttle = 0f;
            input.brake = 0f;
            input.steering = 0f;
            return;
        }
        if (vehicleType != VehicleType.PlayerControlledVehicle)
        {
            // Normal driving needs no recovery in progress, or one that has run its full time,
            // together with a target within 90 degrees or enough length-times-speed. Once started,
            // recovery continues for crashRecovery.time seconds whatever the angles, and longer
            // while the car still faces the wrong way.
            if ((timeCrashRecovery < float.Epsilon || timeCrashRecovery >= aiParameters.crashRecovery.time)
                && (Mathf.Abs(vehicleInformation.steeringAngle) < 90 && (!commonParameters.flyingVehicle || Mathf.Abs(vehicleInformation.pitchAngle) < 90f) || commonParameters.vehicleSize.z*vehicleInformation.currentSpeed > 11.8f))// should still use limits if vehicle stop
            {
                timeCrashRecovery = 0.0f;
                Drive(input, behaviour);
                DoTrackBordersAvoidance(input);
                CheckDrifting(input, behaviour);
            }
            else
            {
                timeCrashRecovery += dt;
                DoCrashRecoveryManeuver(input);
            }
            // Raycast avoidance and smoothing run after either branch, so they adjust both normal
            // driving and recovery output.
            DoRaycastCollisionAvoidance(input);
            DoSmoothInput(input);
        }
        CheckSpeedLimiter(input);
        CheckRespawn();
        CheckOutOfTrack();
        // If CheckRespawn teleported the car, _trackPercentage is already -1 here, so the stored
        // previous sample becomes -1 and the shortcut guard stays off on the next frame.
        _previousTrackPercentage = _trackPercentage;
        _trackPercentage = trackPercentage;
    }
    protected virtual BaseRacingLine _GetRacingLine(int index)
    {
        if (racingLineInformation != null && index >= 0 && index < racingLineInformation.Count)
        {
            return racingLineInformation[index].racingLine;
        }
        return null;
    }
    protected virtual int _IndexOfRacingLine(BaseRacingLine r)
    {
        // Linear search comparing by reference; the first match wins, and -1 is returned for null
        // or a line that is not loaded.
        if (r != null && racingLineInformation != null)
        {
            for (int index = 0; index < racingLineInformation.Count; index++)
            {
                RacingLineInformation information = racingLineInformation[index];
                if (information != null && information.racingLine == r)
                {
                    return index;
                }
            }
        }
        return -1;
    }
    protected virtual void _Init(Rigidbody r)
    {
        rigidbody = r;
        transform = rigidbody.transform;
        // The starting pose is stored for _Restart, and lastPosition is seeded so the first
        // velocity sample does not include a jump from the origin.
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        lastFixedTime = Time.fixedTime;
        lastPosition = originalPosition;
        if (racingLineInformation == null)
        {
            racingLineInformation = new List<RacingLineInformation>();
        }
        else
        {
            racingLineInformation.Clear();
        }
        // The racing lines that an earlier Init loaded from files leave the scene.
        foreach (GameObject racingLineObject in racingLineObjects)
        {
            UnityEngine.Object.Destroy(racingLineObject);
        }
        racingLineObjects.Clear();
        // Passed to each RacingLineInformation as the vehicle length divided by four, e.g. 1 for a
        // 4-unit car.
        float minimumDisplacement = commonParameters.vehicleSize.z / 4f;
        if (racingLineFiles == null || racingLineFiles.Length == 0)
        {
            // The scene lines are indexed in the order FindObjectsOfType returns them, which fixes
            // what each currentRacingLine value refers to.
            BaseRacingLine[] sceneRacingLines = UnityEngine.Object.FindObjectsOfType(typeof(BaseRacingLine)) as BaseRacingLine[];
            foreach (BaseRacingLine sceneRacingLine in sceneRacingLines)
            {
                racingLineInformation.Add(new RacingLineInformation(sceneRacingLine, minimumDisplacement));
            }
        }
        else
        {
            foreach (TextAsset racingLineFile in racingLineFiles)
            {
                // Each file gets its own GameObject, named after the asset, to host the line built
                // from its text.
                GameObject racingLineObject = new GameObject(racingLineFile.name);
                racingLineObjects.Add(racingLineObject);
                BaseRacingLine fileRacingLine = BaseRacingLine.FromJson(racingLineFile.text, racingLineObject);
                racingLineInformation.Add(new RacingLineInformation(fileRacingLine, minimumDisplacement));
            }
        }
        // timeCrashRecovery, sweepingAngle, currentDisplacementOffset and previousInput are not
        // reset here, so they carry over into a restart.
        timeStuck = 0f;
        timeWrongWay = 0f;
        _driftingTime = 0f;
        timeSinceRaceStart = 0f;
        // Re-running the setter clamps the serialized index to the lines just loaded and clears
        // the stored progress.
        currentRacingLine = currentRacingLine;

        // Get all collisionAvoidance obstacles
        detectedObstacles.Clear();
        DistanceCollisionAvoidanceParameters collisionAvoidanceObstacles = aiParameters.collisionAvoidance.distanceParameters;
        // An empty tag means no distance-based obstacles; only colliders found on the tagged
        // objects themselves are kept.
        if (!string.IsNullOrEmpty(collisionAvoidanceObstacles.obstaclesTag))
        {
            GameObject[] obs = GameObject.FindGameObjectsWithTag(collisionAvoidanceObstacles.obstaclesTag);
            foreach (GameObject o in obs)
            {
                Collider c = o.GetComponent<Collider>();
                if (c != null)
                {
                    detectedObstacles.Add(c);
                }
            }
        }
    }
    protected virtual void _InsertRacingLine(int index, BaseRacingLine r)
    {
        // An index equal to Count appends. The stored currentRacingLine is not shifted, so
        // inserting at or before it changes which line that index selects.
        if (racingLineInformation != null && r != null && index >= 0 && index <= racingLineInformation.Count)
        {
            float minimumDisplacement = commonParameters.vehicleSize.z / 4f;
            racingLineInformation.Insert(index, new RacingLineInformation(r, minimumDisplacement));
        }
    }
    protected virtual void _RemoveRacingLine(int index)
    {
        if (racingLineInformation != null && index >= 0 && index < racingLineInformation.Count)
        {
            racingLineInformation.RemoveAt(index);
        }
    }
    protected virtual void _RemoveRacingLine(BaseRacingLine r)
    {
        // A line that is not loaded gives -1, which the index overload ignores.
        _RemoveRacingLine(_IndexOfRacingLine(r));
    }
    protected virtual void _Respawn()
    {
        RacingLineNode node;
        // With a stored sample the car returns to the line at that progress; otherwise it goes to
        // the node nearest its current position.
        if (_previousTrackPercentage >= 0)
        {
            node = racingLine.GetNode(_previousTrackPercentage);
        }
        else
        {
            int index = nodeTree.FindNearest(transform.position);
            node = nodes[index];
        }
        Vector3 position = node.position;
        Quaternion rotation = node.rotation;
        Vector3 forwardRotation = rotation * Vector3.forward;
        // In 3D mode the offset is added to the node's height. Otherwise the car keeps its own
        // height plus the offset and a heading-only rotation, matching the flattened driving
        // model.
        if (commonParameters.distance == CommonParameters.Distance.Distance3D)
        {
            position.y += commonParameters.respawn.respawnHeightOffset;
        }
        else
        {
            position.y = transform.position.y + commonParameters.respawn.respawnHeightOffset;
            rotation = Quaternion.LookRotation(new Vector3(forwardRotation.x, 0f, forwardRotation.z));
        }
        _Teleport(position, rotation, Vector3.zero, Vector3.zero);
    }
    protected virtual void _Restart()
    {
        // The car is moved first so that _Init records the same starting pose again while
        // reloading lines and clearing timers.
        _Teleport(originalPosition, originalRotation, Vector3.zero, Vector3.zero);
        _Init(rigidbody);
    }
    protected virtual void _Teleport(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity)
    {
        timeStuck = 0f;
        timeWrongWay = 0f;
        // Clearing both progress samples turns off the shortcut guard and the progress speed
        // estimates. Setting lastPosition keeps the jump out of the next velocity sample.
        _previousTrackPercentage = -1;
        _trackPercentage = -1;
        transform.position = position;
        transform.rotation = rotation;
        lastPosition = position;
        rigidbody.velocity = velocity;
        rigidbody.angularVelocity = angularVelocity;
        rigidbody.WakeUp();
    }
    /// <summary>
    /// Protected Functions
    /// </summary>
    protected virtual BehaviourParameters CalculateBehaviourParameters(float trackPercentage)
    {
        // Every factor has the form 0.5 × (1 + trait), so a trait of 1 leaves the sector value as
        // is, 0 halves it and -1 zeroes it.
        TrackSector sectorInformation = racingLine.GetSector(trackPercentage);
        // The first lookup only supplies lookAheadDistance; the second collects track information
        // over the window from the car to its look-ahead, never narrower than 0.0001. That window
        // uses traits.anticipation even during the race start.
        sectorInformation = racingLine.GetTrackInformation(trackPercentage, trackPercentage + Mathf.Max(0.0001f, (0.5f * sectorInformation.lookAheadDistance) * (1f + aiParameters.traits.anticipation)));

        
        BehaviourParameters behaviour = new BehaviourParameters();
        // For example, gripModifier 1.2 with a speed trait of 0.5 gives 0.5 × 1.2 × 1.5 = 0.9.
        behaviour.grip = Mathf.Max(0, 0.5f * sectorInformation.gripModifier * (1f + aiParameters.traits.speed));
        behaviour.deceleration = Mathf.Max(0, 0.5f * sectorInformation.decelerationModifier * (1f + aiParameters.traits.aggressiveness));
        behaviour.lookAhead = Mathf.Max(0, 0.5f * sectorInformation.lookAheadDistance * (1f + aiParameters.traits.anticipation));
        // Drift thresholds are stored as sines so CheckDrifting can compare them with the sine of
        // the slip angle directly: 30 degrees gives 0.5.
        behaviour.driftThrottlingThreshold = Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad * aiParameters.driftingBehaviour.throttlingThreshold));
        behaviour.driftBrakingThreshold = Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad * aiParameters.driftingBehaviour.brakingThreshold));
        behaviour.driftCounterSteeringThreshold = Mathf.Max(0, Mathf.Sin(Mathf.Deg2Rad * aiParameters.driftingBehaviour.counterSteeringThreshold));
        behaviour.driftThrottling = Mathf.Max(0, 0.5f * (1f + aiParameters.driftingBehaviour.throttle));
        behaviour.driftBraking = Mathf.Max(0, 0.5f * (1f + aiParameters.driftingBehaviour.brake));
        behaviour.driftCounterSteering = Mathf.Max(0, 0.5f * (1f + aiParameters.driftingBehaviour.counterSteering));
        // Sensibility 1 gives an exponent of 1, 0.5 gives 1.5 and 2 gives 0.75. Zero divides to
        // infinity and is clamped to 10, giving 5.5; negative values clamp to 0, giving 0.5.
        behaviour.steeringExponent = Mathf.Max(0, 0.5f * (1f + Mathf.Clamp(1/aiParameters.traits.steeringSensibility, 0, 10)));
        behaviour.pitchExponent = Mathf.Max(0, 0.5f * (1f + Mathf.Clamp(1/aiParameters.traits.pitchSensibility, 0, 10)));
        if (aiParameters.raceStart != null && aiParameters.raceStart.enabled && timeSinceRaceStart < aiParameters.raceStart.duration)
        {
            // The factor runs from 0 at the start to 1 at duration, so values move from the race
            // start settings to the normal ones; with duration 4, one second in they are a quarter
            // of the way.
            float factor = Mathf.InverseLerp(0f, aiParameters.raceStart.duration, timeSinceRaceStart);
            behaviour.grip = Mathf.Lerp(Mathf.Max(0, 0.5f * sectorInformation.gripModifier * (1f + aiParameters.raceStart.speed)), behaviour.grip, factor);
            behaviour.deceleration = Mathf.Lerp(Mathf.Max(0, 0.5f * sectorInformation.decelerationModifier * (1f + aiParameters.raceStart.aggressiveness)), behaviour.deceleration, factor);
            behaviour.lookAhead = Mathf.Lerp(Mathf.Max(0, 0.5f * sectorInformation.lookAheadDistance * (1f + aiParameters.raceStart.anticipation)), behaviour.lookAhead, factor);
            behaviour.steeringExponent = Mathf.Lerp( Mathf.Max(0, 0.5f * (1f + Mathf.Clamp(1 / aiParameters.raceStart.steeringSensibility, 0, 10))), behaviour.steeringExponent, factor);
            behaviour.pitchExponent = Mathf.Lerp( Mathf.Max(0, 0.5f * (1f + Mathf.Clamp(1 / aiParameters.raceStart.pitchSensibility, 0, 10))), behaviour.pitchExponent, factor);
        }
        return behaviour;
    }
    protected virtual void CheckDrifting(InputParameters input, BehaviourParameters behaviour)
    {
        // Drift handling only runs above a length-times-speed threshold. Below it, or when
        // disabled, drifting time resets.
        if (aiParameters.driftingBehaviour.active)
        {
            if (commonParameters.vehicleSize.z*vehicleInformation.currentSpeed > 17.7f)// should still use limits if vehicle stop
            {
                // Sine of the slip angle between heading and velocity, signed so the counter
                // steering below turns with the slide.
                float angleOfAttack = Mathf.Sin(Mathf.Deg2Rad * MathHelper.GetAngle(vehicleInformation.forwardDirection, vehicleInformation.velocity, vehicleInformation.upwardDirection));
                // Apply the throttle
                if (Mathf.Abs(angleOfAttack) > behaviour.driftThrottlingThreshold)
                {
                    // Throttle is capped at 0.5 + 0.5 × |1 - driftThrottling|: a throttle setting
                    // of 1 gives driftThrottling 1 and a cap of 0.5, a setting of 0 a cap of 0.75,
                    // and -1 no cap.
                    input.throttle = Mathf.Min(input.throttle, 0.5f + 0.5f * Mathf.Abs(1f - behaviour.driftThrottling));
                }
                // Apply the brake
                if (Mathf.Abs(angleOfAttack) > behaviour.driftBrakingThreshold)
                {
                    // Brake is raised to at least half of driftBraking, e.g. 0.5 for a brake
                    // setting of 1.
                    input.brake = Mathf.Max(input.brake, 0.5f * Mathf.Abs(behaviour.driftBraking));
                }
                // Apply the counter steering
                if (Mathf.Abs(angleOfAttack) > behaviour.driftCounterSteeringThreshold)
                {
                    input.steering = input.steering + behaviour.driftCounterSteering * angleOfAttack;
                }
                // Store the drifting time
                if (Mathf.Abs(angleOfAttack) > behaviour.driftThrottlingThreshold || Mathf.Abs(angleOfAttack) > behaviour.driftBrakingThreshold || Mathf.Abs(angleOfAttack) > behaviour.driftCounterSteeringThreshold)
                {
                    // Drifting time grows while any of the three thresholds is passed.
                    _driftingTime += vehicleInformation.dt;
                }
                else
                {
                    _driftingTime = 0f;
                }
            }
            else
            {
                _driftingTime = 0f;
            }
        }
        else
        {
            _driftingTime = 0f;
        }
    }
    protected virtual void DoCrashRecoveryManeuver(InputParameters input)
    {
        // Both angles are unsigned and measure how far the heading is from the direction to the
        // current node, around the up axis and around the right axis.
        float drivingAngle = Mathf.Abs(MathHelper.GetAngle(vehicleInformation.forwardDirection, vehicleInformation.currentNodeDirection, vehicleInformation.upwardDirection)); 
        float flyingAngle = Mathf.Abs(MathHelper.GetAngle(vehicleInformation.forwardDirection, vehicleInformation.currentNodeDirection, vehicleInformation.rightDirection));
        // Below the recovery angle the car steers toward the sign of steeringAngle; at or past it
        // the steering flips. Mathf.Sign returns 1 for zero, so exactly at the angle the first
        // case applies.
        input.steering = Mathf.Sign(aiParameters.crashRecovery.angle - drivingAngle) * Mathf.Sign(vehicleInformation.steeringAngle) * aiParameters.crashRecovery.steering;
        input.pitch = Mathf.Sign(aiParameters.crashRecovery.angle - flyingAngle) * Mathf.Sign(vehicleInformation.pitchAngle) * aiParameters.crashRecovery.steering;
        if (drivingAngle < aiParameters.crashRecovery.angle)
        {
            // The two branches swap roles: with throttle 0.8 and brake 0.3 the first gives
            // throttle 0.8 and brake 0.7, the second throttle 0.7 and brake 0.8.
            input.throttle = aiParameters.crashRecovery.throttle;
            input.brake = 1f - aiParameters.crashRecovery.brake;
        }
        else
        {
            input.throttle = 1f - aiParameters.crashRecovery.brake;
            input.brake = aiParameters.crashRecovery.throttle;
        }
    }
    protected virtual RacingLineNode DoDistanceCollisionAvoidance(RacingLineNode currentNode, RacingLineNode targetNode)
    {
        // Returns the target node, moved sideways and with its max speed capped according to
        // nearby vehicles and tagged obstacles; with the raycast-only method the node is returned
        // unchanged.
        CollisionAvoidanceParameters collisionAvoidance = aiParameters.collisionAvoidance;
        if (collisionAvoidance.method == CollisionAvoidanceParameters.AvoidanceMethod.Both || collisionAvoidance.method == CollisionAvoidanceParameters.AvoidanceMethod.Distances)
        {
            DistanceCollisionAvoidanceParameters distance = collisionAvoidance.distanceParameters;
            // Displacements are fractions of track width: width terms below are divided by
            // trackWidth, and the final value is clamped to [0.1, 0.9].
            float currentDisplacement = currentNode.GetDisplacement(rigidbody.position);
            float targetDisplacement = targetNode.GetNodeDisplacement();
            float displacementOffset = 0f;
            float relativeVelocity = 0f;
            float targetMaxSpeed = targetNode.maxSpeed;
            // The safety setting becomes seconds, as it is compared with time to contact; 0.2
            // gives 1 second.
            float safetyDistanceBetweenCars = 5f*distance.safetyDistanceBetweenCars;
            float overtakingSteeringOffset = 0.3f * distance.overtakingSteeringOffset;
            float overtakingSpeedBonus = 0.3f * distance.overtakingSpeedBonus;
            float defendingSteeringOffset = 0.1f * distance.defendingSteeringOffset;
            float defendingSpeedBonus = 0.1f * distance.defendingSpeedBonus;
            // Rate, in track-width fraction per second, at which the applied shift follows the
            // wanted one; setting 1 with a 1-second safety gives 0.02 per 0.02 s step.
            float steeringReaction = distance.steeringReaction / safetyDistanceBetweenCars;
            if (_previousTrackPercentage >= 0f)
            {
                // This is progress speed in lap fractions per second. For example, (0.5010 -
                // 0.5000) / 0.02 = 0.05 per second. The change is wrapped across the start line,
                // so 0.9990 to 0.0010 counts as 0.0020. It stays 0 until two samples exist.
                relativeVelocity = this._trackPercentage - this._previousTrackPercentage;
                relativeVelocity = (relativeVelocity - Mathf.Round(relativeVelocity)) / vehicleInformation.dt;
            }
            // The look-ahead window scales with progress speed but never drops below a floor set
            // by vehicle length, in metres per second over the track length. It is measured in lap
            // fraction, as checkAheadPercentage is compared with distanceInTp.
            float checkAheadPercentage = 3f * safetyDistanceBetweenCars * Mathf.Max(relativeVelocity, commonParameters.vehicleSize.z * 3.27f / racingLine.trackLength);
            // Only active vehicles other than this one are considered, and only if they expose a
            // ProRacingAI.
            foreach (VehicleInterface vehicleOfInterest in BaseCheckpointManager.instance.GetVehicles())
            {
                if (vehicleOfInterest != null)
                {
                    if (!vehicleOfInterest.GetGameObject().activeInHierarchy)
                        continue;
                    ProRacingAI proRacingAI = vehicleOfInterest.GetProRacingAI();
                    if (proRacingAI != null && this != proRacingAI)
                    {
                        // The gap is wrapped into [-0.5, 0.5] so the shorter way round decides
                        // ahead or behind: this car at 0.98 and the other at 0.02 gives -0.96,
                        // then 0.04 ahead.
                        float distanceInTp = proRacingAI.trackPercentage - this.trackPercentage;
                        if (distanceInTp < -0.5f)
                        {
                            distanceInTp = 1f + distanceInTp;
                        }
                        if (distanceInTp > 0.5f)
                        {
                            distanceInTp = -1f + distanceInTp;
                        }
                        // Half of both lengths, as lap fraction, is taken off the gap; overlapping
                        // cars count as zero gap. Lengths 4 and 5 on a 2000-unit line give
                        // 0.00225.
                        float vehicleSizesTP = 0.5f * (commonParameters.vehicleSize.z + proRacingAI.commonParameters.vehicleSize.z) / racingLine.trackLength;
                        if (Mathf.Abs(distanceInTp) < vehicleSizesTP)
                        {
                            distanceInTp = 0;
                        }
                        else
                        {
                            distanceInTp -= Mathf.Sign(distanceInTp) * vehicleSizesTP;
                        }
                        float relativeSpeedOfInterest = 0;
                        if (proRacingAI._previousTrackPercentage >= 0f)
                        {
                            relativeSpeedOfInterest = proRacingAI._trackPercentage - proRacingAI._previousTrackPercentage;
                            relativeSpeedOfInterest = (relativeSpeedOfInterest - Mathf.Round(relativeSpeedOfInterest)) / proRacingAI.vehicleInformation.dt;
                        }
                        // Time to contact in seconds. Equal progress speeds give an infinite or
                        // NaN value, which fails the check below, so no speed cap is applied.
                        float timeDistanceBetweenCars = distanceInTp / (relativeVelocity - relativeSpeedOfInterest);
                        RacingLineNode otherNode;
                        float otherDisplacement;
                        // Without a rigidbody, the other vehicle's starting position stands for
                        // where it is.
                        if (proRacingAI.rigidbody != null)
                        {
                            otherNode = nodes[nodeTree.FindNearest(proRacingAI.rigidbody.position)];
                            otherDisplacement = otherNode.GetDisplacement(proRacingAI.rigidbody.position);
                        }
                        else
                        {
                            otherNode = nodes[nodeTree.FindNearest(proRacingAI.originalPosition)];
                            otherDisplacement = otherNode.GetDisplacement(proRacingAI.originalPosition);
                        }
                        float displacementComparator = Mathf.Abs(otherDisplacement - targetDisplacement);
                        if (distanceInTp >= 0)
                        {
                            // Needed lateral clearance: widths 2 and 2 on a 10-unit track with an
                            // overtaking setting of 0.5 give 0.15 + 0.2 = 0.35.
                            float minDistanceDisplacement = overtakingSteeringOffset + 0.5f / otherNode.trackWidth * (commonParameters.vehicleSize.x + proRacingAI.commonParameters.vehicleSize.x);
                            if (distanceInTp < checkAheadPercentage)
                            {
                                // The clearance grows from 0 at the window's edge to its full
                                // value at zero gap, so at half the window 0.35 becomes 0.175.
                                vehicleSizesTP = Mathf.Lerp(0, minDistanceDisplacement, Mathf.InverseLerp(checkAheadPercentage, 0f, distanceInTp));
                                if (displacementComparator <= vehicleSizesTP)
                                {
                                    // The shift goes positive when the other car is near the low
                                    // edge or below the target or this car's displacement, and
                                    // negative otherwise.
                                    if (otherDisplacement < 0.25f || otherDisplacement < targetDisplacement || otherDisplacement < currentDisplacement)
                                    {
                                        displacementOffset += vehicleSizesTP;
                                    }
                                    else
                                    {
                                        displacementOffset -= vehicleSizesTP;
                                    }
                                }
                            }
                            // Only a car closing within the safety time triggers a cap, and the
                            // smallest cap over all vehicles and obstacles wins.
                            if (timeDistanceBetweenCars >= 0f && timeDistanceBetweenCars < safetyDistanceBetweenCars)
                            {
                                vehicleSizesTP = targetNode.maxSpeed;
                                if (displacementComparator < minDistanceDisplacement)
                                {
                                    // When blocked sideways, the cap follows the other car's speed
                                    // plus the gap spread over the safety time; 0.02 per second on
                                    // a 2000-unit line is 40, and a 0.001 gap over 1 second adds
                                    // 2, giving 42.
                                    vehicleSizesTP = racingLine.trackLength * (relativeSpeedOfInterest + distanceInTp / safetyDistanceBetweenCars);
                                }
                                else
                                {
                                    vehicleSizesTP *= 1 + overtakingSpeedBonus;
                                }
                                targetMaxSpeed = Mathf.Min(targetMaxSpeed, vehicleSizesTP);
                            }
                        }
                        else
                        {
                            // For a car behind, the width term is subtracted, so this value is
                            // only positive when the defending offset exceeds the combined half
                            // widths.
                            float minDistanceDisplacement = defendingSteeringOffset - 0.5f / otherNode.trackWidth * (commonParameters.vehicleSize.x + proRacingAI.commonParameters.vehicleSize.x);
                            distanceInTp = Mathf.Abs(distanceInTp);
                            if (distanceInTp < checkAheadPercentage)
                            {
                                // A positive value ramps in between the window's edge and 0.9 of
                                // it, holds full down to half the window, then falls toward -0.5
                                // of itself at zero gap.
                                if (minDistanceDisplacement > 0)
                                {
                                    if (distanceInTp > checkAheadPercentage / 2f)
                                    {
                                        vehicleSizesTP = Mathf.Lerp(0, minDistanceDisplacement, Mathf.InverseLerp(checkAheadPercentage, 0.9f * checkAheadPercentage, distanceInTp));
                                    }
                                    else
                                    {
                                        vehicleSizesTP = Mathf.Lerp(minDistanceDisplacement, -0.5f * minDistanceDisplacement, Mathf.InverseLerp(0.9f * checkAheadPercentage, 0, distanceInTp));
                                    }
                                }
                                else
                                {
                                    // Otherwise the value ramps linearly from 0 at the window's
                                    // edge to its negative full value at zero gap.
                                    vehicleSizesTP = Mathf.Lerp(0, minDistanceDisplacement, Mathf.InverseLerp(checkAheadPercentage, 0, distanceInTp));
                                }
                                // The sign depends only on which side of this car the follower is.
                                if (otherDisplacement < currentDisplacement)
                                {
                                    displacementOffset -= vehicleSizesTP;
                                }
                                else
                                {
                                    displacementOffset += vehicleSizesTP;
                                }
                            }
                            if (timeDistanceBetweenCars >= 0f && timeDistanceBetweenCars < safetyDistanceBetweenCars)
                            {
                                vehicleSizesTP = targetNode.maxSpeed;
                                if (displacementComparator < minDistanceDisplacement)
                                {
                                    vehicleSizesTP *= 1 + defendingSpeedBonus;
                                }
                                targetMaxSpeed = Mathf.Min(targetMaxSpeed, vehicleSizesTP);
                            }
                        }
                    }
                }
            }

            // Obstacles are handled like vehicles ahead; those behind the car have no effect.
            foreach (Collider obstacle in detectedObstacles)
            {
                if (obstacle != null)
                {
                    if (!obstacle.gameObject.activeInHierarchy)
                        continue;
                    // The single-argument overload places the obstacle by its nearest node.
                    float obstacleTrackPercentage = CalculateTrackPercentage(obstacle.bounds.center);
                    float distanceInTp = obstacleTrackPercentage - trackPercentage;
                    if (distanceInTp < -0.5f)
                    {
                        distanceInTp = 1f + distanceInTp;
                    }
                    if (distanceInTp > 0.5f)
                    {
                        distanceInTp = -1f + distanceInTp;
                    }
                    // The obstacle's size is a fraction of the average track width, for the lateral
                    // clearance below; along the track its extents count in metres.
                    float obstacleSize = obstacle.bounds.extents.magnitude / racingLine.averageTrackWidth;
                    // The along-track gap uses half this car's length plus the obstacle's extents,
                    // in world units over the track length.
                    float vehicleSizesTP = (0.5f * commonParameters.vehicleSize.z + obstacle.bounds.extents.magnitude) / racingLine.trackLength;
                    if (Mathf.Abs(distanceInTp) < vehicleSizesTP)
                    {
                        distanceInTp = 0;
                    }
                    else
                    {
                        distanceInTp -= Mathf.Sign(distanceInTp) * vehicleSizesTP;
                    }
                    Rigidbody r = obstacle.GetComponent<Rigidbody>();
                    float relativeSpeedOfInterest = 0;
                    if(r != null)
                    {
                        // For moving obstacles, the progress speed comes from where the obstacle
                        // will be one frame later, wrapped across the start line.
                        vehicleSizesTP = CalculateTrackPercentage(obstacle.bounds.center + r.velocity * vehicleInformation.dt) - obstacleTrackPercentage;
                        relativeSpeedOfInterest = (vehicleSizesTP - Mathf.Round(vehicleSizesTP)) / vehicleInformation.dt;
                    }
                    float timeDistanceBetweenCars = distanceInTp / (relativeVelocity - relativeSpeedOfInterest);
                    RacingLineNode otherNode = nodes[nodeTree.FindNearest(obstacle.bounds.center)];
                    float otherDisplacement = otherNode.GetDisplacement(obstacle.bounds.center);
                    float displacementComparator = Mathf.Abs(otherDisplacement - targetDisplacement);
                    if (distanceInTp >= 0)
                    {
                        if (distanceInTp < checkAheadPercentage)
                        {
                            vehicleSizesTP = Mathf.Lerp(0, overtakingSteeringOffset + obstacleSize + 0.5f * commonParameters.vehicleSize.x / otherNode.trackWidth, Mathf.InverseLerp(checkAheadPercentage, 0f, distanceInTp));
                            if (displacementComparator <= vehicleSizesTP)
                            {
                                if (otherDisplacement < 0.25f || otherDisplacement < targetDisplacement || otherDisplacement < currentDisplacement)
                                {
                                    displacementOffset += vehicleSizesTP;
                                }
                                else
                                {
                                    displacementOffset -= vehicleSizesTP;
                                }
                            }
                        }
                        if (timeDistanceBetweenCars >= 0f && timeDistanceBetweenCars < safetyDistanceBetweenCars)
                        {
                            vehicleSizesTP = targetNode.maxSpeed;
                            float minDistanceDisplacement = overtakingSteeringOffset + obstacleSize + 0.5f * commonParameters.vehicleSize.x / otherNode.trackWidth;
                            if (displacementComparator < minDistanceDisplacement)
                            {
                                vehicleSizesTP = racingLine.trackLength * (relativeSpeedOfInterest + distanceInTp / safetyDistanceBetweenCars);
                            }
                            else
                            {
                                vehicleSizesTP *= 1 + overtakingSpeedBonus;
                            }
                            targetMaxSpeed = Mathf.Min(targetMaxSpeed, vehicleSizesTP);
                        }
                    }
                }
            }
            
            // The applied shift moves toward the wanted one by at most steeringReaction × dt per
            // frame and stops exactly on it without overshooting.
            if (currentDisplacementOffset > displacementOffset)
            {
                currentDisplacementOffset -= steeringReaction * vehicleInformation.dt;
                if (currentDisplacementOffset < displacementOffset)
                {
                    currentDisplacementOffset = displacementOffset;
                }
            }
            else if (currentDisplacementOffset < displacementOffset)
            {
                currentDisplacementOffset += steeringReaction * vehicleInformation.dt;
                if (currentDisplacementOffset > displacementOffset)
                {
                    currentDisplacementOffset = displacementOffset;
                }
            }
            // The shift is added to the target's own displacement, so a node at 0.5 shifted by 0.6
            // is clamped to 0.9.
            targetDisplacement = Mathf.Clamp(targetDisplacement + currentDisplacementOffset, 0.1f, 0.9f);
            targetNode = targetNode.GetDisplacedNode(targetDisplacement);
            targetNode.maxSpeed = targetMaxSpeed;
        }
        return targetNode;
    }
    protected virtual void DoRaycastCollisionAvoidance(InputParameters input)
    {
        CollisionAvoidanceParameters collisionAvoidance = aiParameters.collisionAvoidance;
        if (collisionAvoidance.method == CollisionAvoidanceParameters.AvoidanceMethod.Both || collisionAvoidance.method == CollisionAvoidanceParameters.AvoidanceMethod.Raycasts)
        {
            RaycastCollisionAvoidanceParameters raycast = collisionAvoidance.raycastParameters;
            // Rays are spread evenly over the sweep; 90 degrees with 9 rays gives 10-degree
            // spacing.
            float count = raycast.raycastCount;
            float angleDelta = raycast.raycastSweepAngle / count;
            float sweepingSpeed = 0.01f;
            // Each ray crosses its slot in raycastSweepTime seconds, e.g. 10 degrees over 0.5 s is
            // 20 degrees per second; very short or zero sweep times fall back to 0.01 degrees per
            // second.
            if (raycast.raycastSweepTime > 0.010f)
            {
                sweepingSpeed = angleDelta / raycast.raycastSweepTime;
            }
            // Each ray's weight is its share of 180 degrees, so doubling the ray count halves each
            // ray's effect and keeps the total about the same.
            float rayWeight = angleDelta / 180f;
            float currentSpeed = commonParameters.vehicleSize.z * vehicleInformation.currentSpeed;
            sweepingAngle = sweepingAngle + sweepingSpeed * vehicleInformation.dt;
            // The loops wrap the phase into [0, angleDelta]. A zero ray count makes angleDelta
            // infinite and disables this; with no spacing between rays there is no phase.
            if (angleDelta <= 0f)
            {
                sweepingAngle = 0f;
            }
            while (sweepingAngle > angleDelta)
            {
                sweepingAngle = sweepingAngle - angleDelta;
            }
            while (sweepingAngle < 0f)
            {
                sweepingAngle = sweepingAngle + angleDelta;
            }
            Vector3 position = vehicleInformation.vehiclePosition + vehicleInformation.vehicleRotation * raycast.raycastOffset;
            for (int i = 0; i < raycast.raycastCount; i++)
            {
                // The fan spans from minus half the sweep plus the phase, e.g. -45 to 35 degrees
                // at zero phase with 9 rays over 90 degrees.
                float angle = sweepingAngle + i * angleDelta - 0.5f * raycast.raycastSweepAngle;
                // Rays are turned around the world vertical axis from the car's forward, not
                // around the car's own up axis.
                Vector3 rayEnd = position + Quaternion.Euler(0f, angle, 0f) * transform.forward * raycast.raycastMaxDistance;
                if (raycast.raycastIgnoreSlope)
                {
                    rayEnd.y = position.y;
                }
                Vector3 forward = (rayEnd - position).normalized;
                LayerMask mask = raycast.otherVehiclesLayers | raycast.otherObstaclesLayers;
                RaycastHit hit;
                // A radius at or below float.Epsilon uses a thin ray; larger radii use a sphere
                // cast over the same distance and layers.
                if ((raycast.raycastRadius <= float.Epsilon && Physics.Raycast(position, forward, out hit, raycast.raycastMaxDistance, mask)) || (raycast.raycastRadius > float.Epsilon && Physics.SphereCast(position, raycast.raycastRadius, forward, out hit, raycast.raycastMaxDistance, mask)))
                {
                    Debug.DrawLine(position, hit.point, Color.red);
                    float distance = Vector3.Distance(position, hit.point);
                    float cosTheta = Vector3.Dot(vehicleInformation.rightDirection, forward);
                    float cosOmega = Vector3.Dot(vehicleInformation.forwardDirection, forward);
                    // The absolute cosines of the lateral (theta) and forward (omega) parts weight the
                    // side and front-or-rear behaviours.
                    float absCosTheta = Mathf.Abs(cosTheta);
                    float absCosOmega = Mathf.Abs(cosOmega);
                    RaycastCollisionAvoidanceBehaviour minBehaviour;
                    RaycastCollisionAvoidanceBehaviour maxBehaviour;
                    // A hit on a vehicle layer uses the vehicle profiles, any other hit the
                    // obstacle profiles; hits ahead use front profiles and hits behind use rear
                    // ones.
                    if (((1 << hit.transform.gameObject.layer) & raycast.otherVehiclesLayers) != 0)
                    {
                        if (cosOmega > 0)
                        {
                            minBehaviour = raycast.frontVehicles;
                        }
                        else
                        {
                            minBehaviour = raycast.rearVehicles;
                        }
                        maxBehaviour = raycast.sideVehicles;
                    }
                    else
                    {
                        if (cosOmega > 0)
                        {
                            minBehaviour = raycast.frontObstacles;
                        }
                        else
                        {
                            minBehaviour = raycast.rearObstacles;
                        }
                        maxBehaviour = raycast.sideObstacles;
                    }
                    // Each profile gives its minimum-distance values at or below minDistance, zero
                    // beyond maxDistance and a linear blend in between. The front or rear part is
                    // weighted by |cosOmega| and the side part by |cosTheta|.
                    float throttle = (absCosOmega * (distance <= minBehaviour.minDistance ? minBehaviour.minDistanceThrottle : distance > minBehaviour.maxDistance ? 0f : Mathf.Lerp(minBehaviour.minDistanceThrottle, minBehaviour.maxDistanceThrottle, Mathf.InverseLerp(minBehaviour.minDistance, minBehaviour.maxDistance, distance))) + absCosTheta * (distance <= maxBehaviour.minDistance ? maxBehaviour.minDistanceThrottle : distance > maxBehaviour.maxDistance ? 0f : Mathf.Lerp(maxBehaviour.minDistanceThrottle, maxBehaviour.maxDistanceThrottle, Mathf.InverseLerp(maxBehaviour.minDistance, maxBehaviour.maxDistance, distance)))) * rayWeight;
                    float brake = (absCosOmega * (distance <= minBehaviour.minDistance ? minBehaviour.minDistanceBrake : distance > minBehaviour.maxDistance ? 0f : Mathf.Lerp(minBehaviour.minDistanceBrake, minBehaviour.maxDistanceBrake, Mathf.InverseLerp(minBehaviour.minDistance, minBehaviour.maxDistance, distance))) + absCosTheta * (distance <= maxBehaviour.minDistance ? maxBehaviour.minDistanceBrake : distance > maxBehaviour.maxDistance ? 0f : Mathf.Lerp(maxBehaviour.minDistanceBrake, maxBehaviour.maxDistanceBrake, Mathf.InverseLerp(maxBehaviour.minDistance, maxBehaviour.maxDistance, distance)))) * rayWeight;
                    // Steering is subtracted below, so a hit on the right, with positive cosTheta,
                    // turns the car left, away from it.
                    float steering = (Mathf.Sign(cosTheta) * absCosOmega * (distance <= minBehaviour.minDistance ? minBehaviour.minDistanceSteer : distance > minBehaviour.maxDistance ? 0f : Mathf.Lerp(minBehaviour.minDistanceSteer, minBehaviour.maxDistanceSteer, Mathf.InverseLerp(minBehaviour.minDistance, minBehaviour.maxDistance, distance))) + cosTheta * (distance <= maxBehaviour.minDistance ? maxBehaviour.minDistanceSteer : distance > maxBehaviour.maxDistance ? 0f : Mathf.Lerp(maxBehaviour.minDistanceSteer, maxBehaviour.maxDistanceSteer, Mathf.InverseLerp(maxBehaviour.minDistance, maxBehaviour.maxDistance, distance)))) * rayWeight;

                    // Throttle and brake changes apply only from length-times-speed 1.18; there
                    // the blend factor is 0.5, giving 75%, reaching full effect at 2.36. Steering
                    // applies at any speed.
                    input.throttle += currentSpeed < 1.18f ? 0 : Mathf.Lerp(0.5f*throttle, throttle, Mathf.InverseLerp(0f, 2.36f, currentSpeed));
                    
                    input.brake += currentSpeed < 1.18f ? 0 : Mathf.Lerp(0.5f*brake, brake, Mathf.InverseLerp(0f, 2.36f, currentSpeed));
                    input.steering -= steering;
                }
                else
                {
                    Debug.DrawLine(position, rayEnd, Color.yellow);
                }
            }
        }
        // The clamps run even when raycast avoidance is off, keeping the output of the earlier
        // stages in range.
        input.throttle = Mathf.Clamp01(input.throttle);
        input.brake = Mathf.Clamp01(input.brake);
        input.steering = Mathf.Clamp(input.steering, -1f, 1f);
    }
    protected virtual void DoSmoothInput(InputParameters input)
    {
        // Smoothing only runs above a length-times-speed threshold; otherwise the history is
        // dropped so smoothing restarts cleanly later.
        if (aiParameters.traits.smoothOutput && !Mathf.Approximately(aiParameters.traits.smoothingFactor, 0) && commonParameters.vehicleSize.z * vehicleInformation.currentSpeed > 2.36f)
        {
            if (previousInput == null)
            {
                previousInput = new InputParameters();
            }
            else
            {
                // First-order low-pass with time constant 0.01 / factor: factor 1 and dt 0.02 give
                // 0.667, factor 0.1 gives 0.167. Handbrake is not smoothed.
                float rF = vehicleInformation.dt / (0.01f / Mathf.Clamp(aiParameters.traits.smoothingFactor, 0.01f, 100) + vehicleInformation.dt);
                input.throttle = previousInput.throttle + rF * (input.throttle - previousInput.throttle);
                input.brake = previousInput.brake + rF * (input.brake - previousInput.brake);
                input.steering = previousInput.steering + rF * (input.steering - previousInput.steering);
                input.pitch = previousInput.pitch + rF * (input.pitch - previousInput.pitch);
            }
            previousInput.throttle = input.throttle;
            previousInput.brake = input.brake;
            previousInput.steering = input.steering;
            previousInput.pitch = input.pitch;
        }
        else
        {
            previousInput = null;
        }
    }
    protected virtual void DoTrackBordersAvoidance(InputParameters input)
    {
        // Only runs once the car is farther from its node than its own width.
        if (aiParameters.trackBordersAvoidance.active && vehicleInformation.currentNodeDistance > commonParameters.vehicleSize.x)
        {
            float throttle = 0.1f * aiParameters.trackBordersAvoidance.throttle;
            float brake = 0.1f * aiParameters.trackBordersAvoidance.brake;
            float steering = aiParameters.trackBordersAvoidance.steering;
            // A threshold setting of 2 gives 0.8, so the reaction starts at 80% of the border half
            // width.
            float threshold = Mathf.Clamp01(1f - 0.1f * aiParameters.trackBordersAvoidance.threshold);
            if (vehicleInformation.currentNodeAngle < 0 && vehicleInformation.currentNodeDistance > vehicleInformation.leftBorderDistance * threshold)
            {
                // The factor runs from 0 at the threshold to 1 at the wall: border 5, wall 8 and
                // threshold 0.8 start at 4, and at 6 the factor is 0.5.
                float factor = Mathf.InverseLerp(vehicleInformation.leftBorderDistance * threshold, vehicleInformation.leftWallDistance, vehicleInformation.currentNodeDistance);
                input.throttle *= Mathf.Lerp(1f, (1f - throttle), factor);
                // Brake is scaled rather than added, so a zero brake stays zero.
                input.brake *= Mathf.Lerp(1f, (1f + brake), factor);
                input.steering += Mathf.Lerp(0f, steering, factor);
            }
            else if (vehicleInformation.currentNodeAngle > 0 && vehicleInformation.currentNodeDistance > vehicleInformation.rightBorderDistance * threshold)
            {
                float factor = Mathf.InverseLerp(vehicleInformation.rightBorderDistance * threshold, vehicleInformation.rightWallDistance, vehicleInformation.currentNodeDistance);
                input.throttle *= Mathf.Lerp(1f, (1f - throttle), factor);
                input.brake *= Mathf.Lerp(1f, (1f + brake), factor);
                input.steering -= Mathf.Lerp(0f, steering, factor);
            }
        }
    }
        protected virtual void Drive(InputParameters input, BehaviourParameters behaviour)
    {
        // signUpward and the pitch output only matter for flying vehicles.
        float signForward = Mathf.Sign(vehicleInformation.steeringAngle);
        float signUpward = Mathf.Sign(vehicleInformation.pitchAngle);
        float gravity = Physics.gravity.magnitude;
        // Calculate the max speed this car can go
        float maxSpeed = MathHelper.GetMaxSpeed(vehicleInformation.vehiclePosition, vehicleInformation.vehicleRotation, vehicleInformation.destinationPosition, vehicleInformation.destinationMaxSpeed, behaviour.grip, behaviour.deceleration, gravity, vehicleInformation.banking);
        // Calculate the maximum turn radius
        float destinationRadius = MathHelper.GetCircleRadius(vehicleInformation.vehiclePosition, vehicleInformation.vehicleRotation, vehicleInformation.destinationPosition);
        // destinationRadius is the circle needed to reach the target; currentRadius is the
        // tightest circle the car can hold at its current speed.
        float currentRadius = MathHelper.GetCircleRadius(vehicleInformation.currentSpeed, behaviour.grip, gravity, vehicleInformation.banking);
        // Speed bands around maxSpeed: with 40, full throttle below 36, throttle fading to 0 by
        // 42, brake rising to 1 by 44, and full brake above. At 39 the throttle is 0.5.
        float acceleration = 0.9f * maxSpeed;
        float coasting = 1.05f * maxSpeed;
        float deceleration = 1.1f * maxSpeed;

        // Get the input parameters
        if (vehicleInformation.currentSpeed < acceleration)
        {
            input.throttle = 1f;
            input.brake = 0f;
        }
        else if (vehicleInformation.currentSpeed < coasting)
        {
            input.brake = 0f;
            input.throttle = Mathf.Lerp(1f, 0.0f, Mathf.InverseLerp(acceleration, coasting, vehicleInformation.currentSpeed));
        }
        else if (vehicleInformation.currentSpeed < deceleration)
        {
            input.throttle = 0f;
            input.brake = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(coasting, deceleration, vehicleInformation.currentSpeed));
        }
        else
        {
            input.throttle = 0f;
            input.brake = 1f;
        }
        // If the car cannot turn tightly enough at this speed, it steers at full lock; otherwise
        // the steering follows the angle.
        if (currentRadius > destinationRadius)
        {
            input.steering = signForward;
        }
        else
        {
            // Steering is sin(angle) raised to the exponent: 30 degrees gives 0.5 with exponent 1
            // and 0.707 with exponent 0.5.
            input.steering = signForward * Mathf.Pow( Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * vehicleInformation.steeringAngle)), behaviour.steeringExponent );
        }
        if (commonParameters.flyingVehicle)
        {
            // Rolling the rotation 90 degrees about its forward axis turns the turning circle into
            // the vertical plane, and the pitch exponent is halved.
            float destinationRadiusUp = MathHelper.GetCircleRadius(vehicleInformation.vehiclePosition, vehicleInformation.vehicleRotation * Quaternion.Euler(0f, 0f, 90f), vehicleInformation.destinationPosition);
            if (currentRadius > destinationRadiusUp)
            {
                input.pitch = signUpward;
            }
            else
            {
                input.pitch = signUpward * Mathf.Pow( Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * vehicleInformation.pitchAngle)), 0.5f * behaviour.pitchExponent );
            }
        }
        // When moving backwards, steering and pitch are inverted.
        if (Vector3.Dot(vehicleInformation.velocity, vehicleInformation.forwardDirection) < 0)
        {
            input.steering = -input.steering;
            input.pitch = -input.pitch;
        }
        
    }
    protected virtual void ProcessPlayerInput(InputParameters input)
    {
        // Get the player input before update
        if (Input.acceleration != Vector3.zero)
        {
            playerParameters.mobileDevices.GetPlayerInput(out input.throttle, out input.brake, out input.steering, out input.pitch, out input.handbrake);
        }
        else if (commonParameters.flyingVehicle)
        {
            playerParameters.flyingVehicle.GetPlayerInput(out input.throttle, out input.brake, out input.steering, out input.pitch, out input.handbrake);
        }
        else
        {
            playerParameters.wheeledVehicle.GetPlayerInput(out input.throttle, out input.brake, out input.steering, out input.pitch, out input.handbrake);
        }
        if (!commonParameters.flyingVehicle)
        {
            // Ground vehicles never pass on pitch, whatever the chosen scheme returns.
            input.pitch = 0f;
        }
    }
    
    /// <summary>
    /// Static Functions
    /// </summary>
    public static VehicleInterface FindVehicle()
    {
        // Returns the first rigidbody in the scene with a VehicleInterface component, in the order
        // FindObjectsOfType returns them.
        Rigidbody[] bodies = UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
        foreach (Rigidbody r in bodies)
        {
            VehicleInterface vehicleInterface = GetVehicleInterface(r);
            if (vehicleInterface != null)
            {
                return vehicleInterface;
            }
        }
        return null;
    }
    public static List<VehicleInterface> FindVehicles()
    {
        List<VehicleInterface> list = new List<VehicleInterface>();
        // Collects every such vehicle, one entry per rigidbody, so a GameObject with several
        // interface components is listed once.
        Rigidbody[] bodies = UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
        foreach (Rigidbody r in bodies)
        {
            VehicleInterface vehicleInterface = GetVehicleInterface(r);
            if (vehicleInterface != null)
            {
                list.Add(vehicleInterface);
            }
        }
        return list;
    }
    public static ProRacingAI GetProRacingAI(Rigidbody rigidbody)
    {
        VehicleInterface vehicleInterface = GetVehicleInterface(rigidbody);
        if (vehicleInterface != null)
        {
            return vehicleInterface.GetProRacingAI();
        }
        return null;
    }
    public static VehicleInterface GetVehicleInterface(Rigidbody rigidbody)
    {
        if (rigidbody != null)
        {
            // Scans every component on the rigidbody's GameObject and returns the first that
            // implements VehicleInterface.
            Component[] components = rigidbody.GetComponents<Component>();
            foreach (Component c in components)
            {
                VehicleInterface vehicleInterface = (c as VehicleInterface);
                if (vehicleInterface != null)
                {
                    return vehicleInterface;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Mutable input record passed through _GetInput, where each stage reads and overwrites the
    /// same instance; the shorter constructors set pitch and handbrake to zero.
    /// </summary>
    public class InputParameters
    {
        public float throttle;
        public float brake;
        public float steering;
        public float pitch;
        public float handbrake;
        public InputParameters()
        {
        }
        public InputParameters(float throttle, float brake, float steering)
            : this(throttle, brake, steering, 0f)
        {
        }
        public InputParameters(float throttle, float brake, float steering, float pitch)
            : this(throttle, brake, steering, pitch, 0f)
        {
        }
        public InputParameters(float throttle, float brake, float steering, float pitch, float handbrake)
        {
            this.throttle = throttle;
            this.brake = brake;
            this.steering = steering;
            this.pitch = pitch;
            this.handbrake = handbrake;
        }
        public InputParameters(InputParameters other)
        {
            // Copies every field, including handbrake, so a snapshot can be kept apart from the
            // live instance.
            this.throttle = other.throttle;
            this.brake = other.brake;
            this.steering = other.steering;
            this.pitch = other.pitch;
            this.handbrake = other.handbrake;
        }
    }
    /// <summary>
    /// Per-frame settings rebuilt by CalculateBehaviourParameters from sector data and traits;
    /// drift thresholds hold sines, and the exponents shape steering and pitch in Drive.
    /// </summary>
    protected class BehaviourParameters
    {
        public float grip;
        public float deceleration;
        public float lookAhead;
        public float driftThrottlingThreshold;
        public float driftBrakingThreshold;
        public float driftCounterSteeringThreshold;
        public float driftThrottling;
        public float driftBraking;
        public float driftCounterSteering;
        public float steeringExponent;
        public float pitchExponent;
    }
}
