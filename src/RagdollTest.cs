/*
 * Drives a player's body by its arms. Each rendered frame, Update turns two analog sticks into
 * target directions and drags the arm joint transforms toward them. Each physics step, FixedUpdate
 * treats the motion of the pushing joints as friction against the ground, and from it applies an
 * impulse and a spin to the body rigidbody. Surface behaviour is blended from the snow and ice
 * biomePhysicsValues sets, weighted by colour channels that the world's chunk manager returns at
 * the body and at each joint. Start must run first: it caches the rigidbodies, builds both Arm
 * objects, and records the joints' starting positions and shoulder distances, which FixedUpdate
 * and Reset index in step with the pushing-joint lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollTest : MonoBehaviour {
    WorldGenerator worldGenerator;

    /// <summary>
    /// Zero-based: the input axis names use PlayerId + 1, so 0 reads the axes named P1X1, P1Y1,
    /// P1X2 and P1Y2.
    /// </summary>
    public int PlayerId;

    public LayerMask terrainLayers;

	public float offsetOfGround;

    [System.Serializable]
    public class biomePhysicsValues {
        public float ArmsFriction = 50;

        public float VelocityModifier = 1;

        [Tooltip("The higher this number, the higher will the joints' local velocity count(it ignores the body movement)")]
        public float LocalVelocityFraction = 0.6f;

		[Tooltip("The higher this number, the higher will the joints' world velocity count")]
		public float WorldVelocityFraction = 0.3f;

        [Tooltip("The lowest possible angular velocity that the body needs to achieve to actually rotate. If lower, it just goes straight")]
        public float LowestPossibleTorque = 1;

        [Tooltip("The higher this value, the more angular velocity change is calculated with the arms")]
        public float TorqueModifier = 0.4f;

        [Tooltip("The higher this value, the less does the body drift")]
        public float DriftReduction = 0.96f;
        
        [Tooltip("The portion of the \"real\" angular velocity, claculated with the arms, that goes into changing the angular velocity")]
        public float TorqueRatio = 0.5f;

        [Tooltip("The portion of the \"real\" angular velocity, claculated with the arms, that goes into changing the direction of the linear velocity")]
        public float VelocityRotationRatio = 9;

        [Tooltip("The higher this number, the less does the velocity become when changing direction")]
        public float VelocityDecreaseFromSpin = -6;
        
        [Tooltip("The lower the number the higher the drag")]
        public float AngularDrag = 0.95f;
    }

    /// <summary>
    /// Points in body-local space whose biome colours are averaged to weight the body-level
    /// parameters; FixedUpdate needs at least one.
    /// </summary>
    public List<Vector3> bodySamplePoints;

    public Transform body;
    Rigidbody bodyPhysics;

    /// <summary>
    /// Subtracted from each joint's extension ratio before friction is applied, so a joint whose
    /// ratio is at or below this value pushes with no force.
    /// </summary>
    public float frictionReductionOnDistance;

    public biomePhysicsValues snowValues;
    public biomePhysicsValues iceValues;

    Vector3 upVector;

    Rigidbody[] allRigidbodies;
	
	public Vector3 rightShoulder, leftShoulder;

	public List<Transform> leftArmJoints;
	public List<Transform> RightArmJoints;

	public List<Transform> leftArmPushingJoints;
	public List<Transform> rightArmPushingJoints;

	/// <summary>
	/// Joint positions from the last physics step, in the same order as the pushing-joint lists;
	/// FixedUpdate subtracts them from the current positions to get joint motion.
	/// </summary>
	List<Vector3> previousPositionsLeftJoints;
	List<Vector3> previousPositionsRightJoints;
    
    /// <summary>
    /// Shoulder-to-joint distances from Start. They turn a joint's extension along the arm into a
    /// ratio that is near 1 at rest.
    /// </summary>
    List<float> leftJointsDefaultDistance;
    List<float> rightJointsDefaultDistance;

    public float armsResponsiveness = 0.4f;
    public float armsResponsivenessDistanceFalloff = 0.4f;

    public float closedArmsResponsiveness = 0.5f;
    public float closedArmsResponsivenessFalloff = 0.2f;

    /// <summary>
    /// Threshold on the dot product of the stick direction and the arm direction. Above it the arm
    /// reaches out open; otherwise it is folded in.
    /// </summary>
    public float inputCircleSideFull = 0.4f;

    public float armsDistanceWhenClosed = 0.2f;
    
    /// <summary>
    /// Body position at the end of the last physics step. It is paired with the previous joint
    /// positions to measure how far each joint moved relative to the body.
    /// </summary>
    Vector3 previousPos;

	/// <summary>
	/// Pairs a joint with its distance from the shoulder at construction time, which scales how far
	/// that joint reaches.
	/// </summary>
	struct JointHandler {
		public JointHandler(Transform transform, Vector3 shoulder) {
			jointTransform = transform;
			defaultDistance = Vector3.Distance( shoulder, jointTransform.position);
		}
		public Transform jointTransform;
		public float defaultDistance;
	}

	/// <summary>
	/// Moves the joint transforms of one arm directly, without forces, around a shoulder stored in
	/// body-local space.
	/// </summary>
	class Arm {
		public Vector3 shoulder;
		List<JointHandler> joints;

		/// <summary>
		/// Unit direction of the resting arm in body-local space, set by Start from the first joint
		/// after the shoulder.
		/// </summary>
		public Vector3 armDirection;

		public Arm(Vector3 shoulderLocal, Vector3 shoulderWorld, List<Transform> inputJoints) {
			joints = new List<JointHandler>();
			shoulder = shoulderLocal;

			foreach (var joint in inputJoints) {
				joints.Add(new JointHandler(joint, shoulderWorld));
			}
		}

		public void Update(Vector2 Input, Transform bodyTransform, float responsivenessFalloff, float closedResponsivenessFalloff, float responsiveness, float closedResponsiveness, float circleFull, float armsDistanceWhenClosed) {
			// Limits the input to the unit circle, so a joint's target never lies farther than its
			// scaled rest distance.
			if (Input.magnitude > 1) {
				Input.Normalize();
			}
            Input.x = -Input.x;
			Vector3 reachTarget = bodyTransform.TransformDirection(Input);
			
			Vector3 shoulderWorld = bodyTransform.TransformPoint(shoulder);
			Debug.DrawLine(shoulderWorld, shoulderWorld + reachTarget, Color.blue);

            if (Vector3.Dot(reachTarget, bodyTransform.TransformDirection(armDirection)) > circleFull) {
                foreach (var joint in joints) {
                    Vector3 calculatedTarget = (reachTarget * joint.defaultDistance * 1.2f) 
                        + shoulderWorld;
					
                    // Farther joints follow more slowly. With responsiveness 0.4 and falloff 0.4,
                    // a joint 0.5 from the shoulder gives 1 - 0.6 = 0.4, so it covers 40% of the
                    // gap this frame; a sum of 1 or more leaves the joint where it is.
                    float reachPercentage = 1 - Mathf.Clamp01( responsiveness+joint.defaultDistance * responsivenessFalloff);
					
                    Vector3 reach = (calculatedTarget - joint.jointTransform.position) * reachPercentage;
                    Debug.DrawLine(joint.jointTransform.position, calculatedTarget, Color.red);
                    Debug.DrawRay(joint.jointTransform.position, reach, Color.green);
                    joint.jointTransform.position += reach;
                }
            } else {
                // Push to the side
                Vector3 useDirecion = bodyTransform.TransformDirection(armDirection);
                float dot = Vector3.Dot(reachTarget, useDirecion);
                // Sets the target's component along the arm direction to armsDistanceWhenClosed.
                // With a dot of -0.5 and a setting of 0.2, 0.7 of the arm direction is added,
                // leaving 0.2. This holds because armDirection is unit length.
                Vector3 sideCorrection = useDirecion * (armsDistanceWhenClosed - dot);

                reachTarget += sideCorrection;

                Debug.DrawRay(shoulderWorld, reachTarget, Color.green);
                foreach (var joint in joints) {
                    Vector3 calculatedTarget = (reachTarget * joint.defaultDistance)
                        + shoulderWorld;

                    float reachPercentage = 1 - Mathf.Clamp01( closedResponsiveness + joint.defaultDistance * closedResponsivenessFalloff);

                    Vector3 reach = (calculatedTarget - joint.jointTransform.position) * reachPercentage;
                    Debug.DrawLine( joint.jointTransform.position, calculatedTarget, Color.red);
                    Debug.DrawRay( joint.jointTransform.position, reach, Color.green);
                    joint.jointTransform.position += reach;
                }
            }
            // Every joint gets the same rotation, the one turning armDirection onto reachTarget as
            // it stands after any closed-pose correction.
            for( int i = 0; i < joints.Count; i++) {
                joints[i].jointTransform.rotation = Quaternion.FromToRotation(armDirection, reachTarget);
            }
            Debug.DrawRay(shoulderWorld, bodyTransform.TransformDirection(armDirection), Color.green);
        }
    }
	Arm rightArm;
	Arm leftArm;

    /// <summary>
    /// Zeroes all motion and resyncs the stored positions, so the next FixedUpdate does not read
    /// the jump as a push. Both previous-position lists are indexed with the left count, so both
    /// arms need equal numbers of pushing joints.
    /// </summary>
    public void Reset() {
        // The editor also calls Reset when the component is added, before Start has run.
        if (allRigidbodies == null)
            return;
        for( int i = 0; i < allRigidbodies.Length; i++) {
            allRigidbodies[i].velocity = Vector3.zero;
            allRigidbodies[i].angularVelocity = Vector3.zero;
        }
        bodyPhysics.velocity = Vector3.zero;
        bodyPhysics.angularVelocity = Vector3.zero;
			for (int i = 0; i < leftArmPushingJoints.Count; i++) {
				previousPositionsLeftJoints[i] = leftArmPushingJoints[i].position;
				previousPositionsRightJoints[i] = rightArmPushingJoints[i].position;
				previousPos = bodyPhysics.position;
			}
    }
    /// <summary>
    /// Rotates counter-clockwise by theta radians: (1, 0) with theta = π/2 gives about (0, 1).
    /// </summary>
    static Vector2 Rotate2DVec(Vector2 vec, float theta) {
        float s = Mathf.Sin(theta), c = Mathf.Cos(theta);
        return new Vector2((c*vec.x) - (s*vec.y), (s*vec.x) + (c*vec.y));
    }
    // Use this for initialization
    void Start () {
        // Collects the rigidbodies on this object and on all its children; Reset clears their
        // motion.
        allRigidbodies = GetComponentsInChildren<Rigidbody>();
        GameObject world = GameObject.Find("World");

		if (world != null) {
			upVector = world.transform.up;
			worldGenerator = world.GetComponent<WorldGenerator>();
			if (worldGenerator == null)
				Debug.LogError("Can't find world generator");
		}
		else
			Debug.LogError("Can't find world");

		bodyPhysics = body.GetComponent<Rigidbody>();

        Vector3 rightShoulderWorld = body.transform.TransformPoint(rightShoulder);
		rightArm = new Arm(rightShoulder, rightShoulderWorld, RightArmJoints);
		// Index 1 is read, so each arm joint list needs at least two entries. The direction is
		// stored in body space so that it turns with the body.
		rightArm.armDirection = body.transform.InverseTransformDirection((RightArmJoints[1].position - rightShoulderWorld).normalized);

        Vector3 leftShoulderWorld = body.transform.TransformPoint(leftShoulder);
		leftArm = new Arm(leftShoulder, leftShoulderWorld, leftArmJoints);
		leftArm.armDirection = body.InverseTransformDirection((leftArmJoints[1].position - leftShoulderWorld).normalized);

		previousPositionsLeftJoints = new List<Vector3>();
		leftJointsDefaultDistance = new List<float>();
		for ( int i = 0; i < leftArmPushingJoints.Count; i++) {
            previousPositionsLeftJoints.Add(leftArmPushingJoints[i].position);
            // Vector2.Distance drops z from both points, so this rest distance counts only the x
            // and y offset.
            leftJointsDefaultDistance.Add( Vector2.Distance( leftShoulderWorld, leftArmPushingJoints[i].position));
        }

		rightJointsDefaultDistance = new List<float>();
		previousPositionsRightJoints = new List<Vector3>();
		for ( int i = 0; i < rightArmPushingJoints.Count; i++) {
            rightJointsDefaultDistance.Add( Vector2.Distance(	rightShoulderWorld, rightArmPushingJoints[i].position));
            previousPositionsRightJoints.Add(rightArmPushingJoints[i].position);
        }
    }
	
	// Update is called once per frame
	void Update () {
		// The first stick drives the left arm and the second drives the right, with Y negated.
		// Joints move here once per rendered frame, while FixedUpdate reads the friction from
		// their positions.
		leftArm.Update(new Vector2(Input.GetAxis("P" + (PlayerId + 1) + "X1"), -Input.GetAxis("P"+ (PlayerId+1)+"Y1")), body.transform, armsResponsivenessDistanceFalloff, closedArmsResponsivenessFalloff, armsResponsiveness, closedArmsResponsiveness, inputCircleSideFull, armsDistanceWhenClosed);

		rightArm.Update(new Vector2(Input.GetAxis("P"+ (PlayerId+1)+"X2"), -Input.GetAxis("P"+ (PlayerId+1)+"Y2")), body.transform, armsResponsivenessDistanceFalloff, closedArmsResponsivenessFalloff, armsResponsiveness, closedArmsResponsiveness, inputCircleSideFull, armsDistanceWhenClosed);
	}
	
	void FixedUpdate () {
		float VelocityModifier = 0;
		float LowestPossibleTorque = 0;
		float TorqueModifier = 0;
		float DriftReduction = 0;
		float TorqueRatio = 0;
		float VelocityRotationRatio = 0;
		float VelocityDecreaseFromSpin = 0;        
        float AngularDrag = 0;


		float regularness = 0;
		float snowness = 0;
		float iceness = 0;
		float boostedness = 0;
		// With no sample points every weight stays 0, so every blended parameter below is 0.
		// Torque is then cancelled by TorqueModifier, and AngularDrag clears the angular velocity
		// each step.
		if (bodySamplePoints.Count < 1) {
			Debug.LogError("Add body physics sample points(bodySamplePoints)");
		} else {
			foreach (Vector3 bodySamplePoint in bodySamplePoints) {
                    Vector3 bodySamplePointWorld = bodyPhysics.transform.TransformPoint(bodySamplePoint);
                    // Each colour channel is a surface weight. The loop sums them so they can be
                    // averaged; for example, two points with red 1 and 0 give snowness 0.5.
                    Color colorAtPoint = worldGenerator.chunkManager.getBiomeAt(body.TransformPoint(bodySamplePoint));
				
    				snowness += colorAtPoint.r;
    				iceness += colorAtPoint.g;
                    regularness += colorAtPoint.b;
                    boostedness += colorAtPoint.a;
            }
            snowness /= bodySamplePoints.Count;
            iceness /= bodySamplePoints.Count;
            regularness /= bodySamplePoints.Count;
            boostedness /= bodySamplePoints.Count;
        }
            // Combine the different materials' 
            float TempSnowness = snowness;
            float TempIceness = boostedness;

			// Each parameter is the snow value times snowness plus the ice value times the
			// alpha-channel average. When the two weights sum to 1 this is a linear blend: weights
			// of 0.5 and 0.5 with TorqueModifier 0.4 in both sets give 0.4.
			VelocityModifier = snowValues.VelocityModifier * TempSnowness + iceValues.VelocityModifier * TempIceness;
			LowestPossibleTorque = snowValues.LowestPossibleTorque * TempSnowness + iceValues.LowestPossibleTorque * TempIceness;
			TorqueModifier = snowValues.TorqueModifier * TempSnowness + iceValues.TorqueModifier * TempIceness;
			DriftReduction = snowValues.DriftReduction * TempSnowness + iceValues.DriftReduction * TempIceness;
			TorqueRatio = snowValues.TorqueRatio * TempSnowness + iceValues.TorqueRatio * TempIceness;
			VelocityRotationRatio = snowValues.VelocityRotationRatio * TempSnowness + iceValues.VelocityRotationRatio * TempIceness;
			VelocityDecreaseFromSpin = snowValues.VelocityDecreaseFromSpin * TempSnowness + iceValues.VelocityDecreaseFromSpin * TempIceness;
            AngularDrag = snowValues.AngularDrag * TempSnowness + iceValues.AngularDrag * TempIceness;

            float torque = 0;
            Vector3 finalforce = Vector3.zero;
            Vector3 locvel;

			Vector3 rightShoulderWorld = body.transform.TransformPoint(rightShoulder);
            Vector3 leftShoulderWorld = body.transform.TransformPoint(leftShoulder);
            // Each pushing joint acts like a hand dragging on the ground: its motion since the
            // last step, opposed and scaled by friction, becomes a push on the body.
            for (int i = 0; i < leftArmPushingJoints.Count; i++) {
                Color frictionVelocityLerps = worldGenerator.chunkManager.getBiomeAt(leftArmPushingJoints[i].position);
                float SnowJointness = frictionVelocityLerps.r;
                float IceJointness = frictionVelocityLerps.a;
                float LerpedWorldVelocityFraction = snowValues.WorldVelocityFraction * SnowJointness + iceValues.WorldVelocityFraction * IceJointness;
                float LerpedLocalVelocityFraction = snowValues.LocalVelocityFraction * SnowJointness + iceValues.LocalVelocityFraction * IceJointness;
                float LerpedArmsFriction = snowValues.ArmsFriction * SnowJointness + iceValues.ArmsFriction * IceJointness;

                // Mixes the joint's absolute displacement with its displacement relative to the
                // body, so a hand moved while the body slides still counts. The part along the
                // body's forward axis is then removed.
                locvel = (leftArmPushingJoints[i].position - previousPositionsLeftJoints[i]) * LerpedWorldVelocityFraction;
				Vector3 customLocVel = (leftArmPushingJoints[i].position - bodyPhysics.position) - (previousPositionsLeftJoints[i] - previousPos);

				locvel += customLocVel * LerpedLocalVelocityFraction;
                locvel -= Vector3.Dot(locvel, body.transform.forward) * body.transform.forward;

				Vector3 directionFromShoulder = leftArmPushingJoints[i].position - leftShoulderWorld;
                float reductionOnDistanceFromShoulder;
				// Extension projected on the arm direction, divided by the rest distance: about 1
				// for a straight arm and less when folded. With frictionReductionOnDistance 0.3, a
				// ratio of 1 leaves 0.7, and a ratio of 0.3 or less gives no force.
				reductionOnDistanceFromShoulder = Vector3.Dot( directionFromShoulder, Vector3.Normalize( body.TransformDirection(leftArm.armDirection))) / leftJointsDefaultDistance[i];
                
                reductionOnDistanceFromShoulder = Mathf.Max( 0, reductionOnDistanceFromShoulder - frictionReductionOnDistance);
                // Opposes the joint's motion. Friction 50, a ratio of 0.7 and a 0.02 step give a
                // force of 0.7 against the hand's movement.
                Vector3 finalFrictionArmForce = -locvel * LerpedArmsFriction * reductionOnDistanceFromShoulder;
                finalforce = finalforce + finalFrictionArmForce;

                Debug.DrawRay(leftArmPushingJoints[i].position, finalFrictionArmForce * 200, Color.green);

                // Lever arm from the body centre with its forward part removed. The y of the cross
                // product is the turning effect about world up, the axis the spin is later added
                // on.
                Vector3 clampedJointpos = leftArmPushingJoints[i].position - bodyPhysics.position;
                clampedJointpos -= Vector3.Dot(clampedJointpos, body.transform.forward) * body.transform.forward;
                torque += Vector3.Cross(clampedJointpos, finalFrictionArmForce).y;
                // Stored only after this joint's velocity has been used, so the next step measures
                // movement from here.
                previousPositionsLeftJoints[i] = leftArmPushingJoints[i].position;
            }

            // Same steps as the left-arm loop, using the right-arm joints, shoulder and stored
            // data.
            for (int i = 0; i < rightArmPushingJoints.Count; i++) {
                Color frictionVelocityLerps = worldGenerator.chunkManager.getBiomeAt(rightArmPushingJoints[i].position);
				float SnowJointness = frictionVelocityLerps.r;
                float IceJointness = frictionVelocityLerps.a;
                float LerpedWorldVelocityFraction = snowValues.WorldVelocityFraction * SnowJointness + iceValues.WorldVelocityFraction * IceJointness;
                float LerpedLocalVelocityFraction = snowValues.LocalVelocityFraction * SnowJointness + iceValues.LocalVelocityFraction * IceJointness;
                float LerpedArmsFriction = snowValues.ArmsFriction * SnowJointness + iceValues.ArmsFriction * IceJointness;

				locvel = (rightArmPushingJoints[i].position - previousPositionsRightJoints[i]) * LerpedWorldVelocityFraction;
				Vector3 customLocVel = (rightArmPushingJoints[i].position - bodyPhysics.position) - (previousPositionsRightJoints[i] - previousPos);
				
				locvel += customLocVel * LerpedLocalVelocityFraction;
                locvel -= Vector3.Dot(locvel, body.transform.forward) * body.transform.forward;

				Vector3 directionFromShoulder = rightArmPushingJoints[i].position - rightShoulderWorld;
                float reductionOnDistanceFromShoulder;
				reductionOnDistanceFromShoulder = Vector3.Dot( directionFromShoulder, Vector3.Normalize( body.TransformDirection(rightArm.armDirection))) / rightJointsDefaultDistance[i];
                
                reductionOnDistanceFromShoulder = Mathf.Max( 0, reductionOnDistanceFromShoulder - frictionReductionOnDistance);
				Vector3 finalFrictionArmForce = -locvel * LerpedArmsFriction * reductionOnDistanceFromShoulder;
                finalforce = finalforce + finalFrictionArmForce;
					
                Debug.DrawRay(rightArmPushingJoints[i].position, finalFrictionArmForce * 200, Color.green);

                Vector3 clampedJointpos = rightArmPushingJoints[i].position - bodyPhysics.position;
                clampedJointpos -= Vector3.Dot(clampedJointpos, body.transform.forward) * body.transform.forward;
                torque += Vector3.Cross(clampedJointpos, finalFrictionArmForce).y;
                previousPositionsRightJoints[i] = rightArmPushingJoints[i].position;
            }
						
			// Dead zone: torque below LowestPossibleTorque becomes 0, and larger torque is pulled
			// toward 0 by that amount. For example, with a threshold of 1, 1.5 gives 0.5 and -0.7
			// gives 0.
			torque *= TorqueModifier;
			if (Mathf.Abs(torque) < LowestPossibleTorque)
					torque = 0;
			else if (torque < 0)
					torque += LowestPossibleTorque;
			else
					torque -= LowestPossibleTorque;
				
				// Impulse mode applies the summed friction force as an instant change of momentum
				// in this step.
				bodyPhysics.AddForce(finalforce, ForceMode.Impulse);

				Quaternion toBoost = Quaternion.AngleAxis(torque * TorqueRatio, Vector3.up);
                Debug.Log(torque*TorqueRatio + " " + toBoost);
				// Changed directly rather than through AddTorque, so the spin change does not
				// depend on the body's inertia.
				bodyPhysics.angularVelocity += new Vector3(0, torque * TorqueRatio, 0);

                // Vector2.right becomes (1, 0, 0), so dot is the velocity along the body's local
                // right axis. Adding it along local left with DriftReduction 0.96 removes 96% of
                // the sideways speed.
                float dot = Vector3.Dot(bodyPhysics.velocity, bodyPhysics.transform.TransformDirection(Vector2.right));
                Vector3 sideAngle = bodyPhysics.transform.TransformDirection(Vector2.left);
				bodyPhysics.velocity += sideAngle * dot * DriftReduction;

				// Keeps this fraction of the spin each physics step; 0.95 leaves about 60% after
				// ten steps.
				bodyPhysics.angularVelocity *= AngularDrag;

				// Saved for the next step's relative joint motion; Reset sets it the same way
				// after zeroing.
				previousPos = bodyPhysics.position;
			// Strips the velocity along the body's forward axis, so the body moves only in its
			// local x-y plane.
			bodyPhysics.velocity = Vector3.ProjectOnPlane(bodyPhysics.velocity, bodyPhysics.transform.forward);
	}
	/// <summary>
	/// Uses only serialized fields, so it draws the shoulders, pushing joints and sample points in
	/// the editor before Start runs.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawSphere( body.transform.TransformPoint(rightShoulder), 0.13f);
		Gizmos.DrawSphere( body.transform.TransformPoint(leftShoulder), 0.13f);

		foreach (Transform jointTranform in leftArmPushingJoints) {
			Gizmos.DrawSphere(jointTranform.position, 0.1f);
		}
		foreach (Transform jointTranform in rightArmPushingJoints) {
			Gizmos.DrawSphere(jointTranform.position, 0.1f);
		}
        foreach (Vector3 bodySamplePoint in bodySamplePoints) {
            Gizmos.DrawSphere(body.transform.TransformPoint(bodySamplePoint), 0.1f);
        }
	}
}
