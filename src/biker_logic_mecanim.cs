/*
 * Drives a Mecanim rider on a bicycle from player input, bike speed and crash state. Each Update
 * copies a physics joint's x and y rotation onto the rider, eases the "lean" and "moveAlong"
 * animator floats toward the control hub's axes, and lets bikerComeback pull them back to zero
 * when those axes are idle. It then sets animator layers, animator speed and foot IK weights from
 * the speed in km/h and the static reverse flag, and OnAnimatorIK reads those weights to pin hands
 * and feet to their targets. A crash of the bike named "rigid_bike" leads to createRagDoll, which
 * hides the rider, spawns a ragdoll in the same pose and fails the level; restartBike undoes this.
 * PlayA fires stunt triggers by name.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class biker_logic_mecanim : MonoBehaviour
{
    private Animator myAnimator;

    /// <summary>
    /// Hand and left-foot weights are ints used only as 0 or 1. The right foot is a float so it can
    /// ramp back in above 5 km/h.
    /// </summary>
    private int IK_rightWeight = 1;

    private int IK_leftWeight = 1;

    private float IK_rightLegWeight = 1;

    private int IK_leftLegWeight = 1;

    /// <summary>
    /// Current value of the "lean" animator float, eased toward the steering and mass-shift axes
    /// each frame.
    /// </summary>
    private float bikerLeanAngle;

    /// <summary>
    /// Current value of the "moveAlong" animator float, eased toward the vertical axes each frame.
    /// </summary>
    private float bikerMoveAlong;

    /// <summary>
    /// Set from bicycle_code.bikeSpeed divided by 3 while reversing slowly, and 0 otherwise.
    /// </summary>
    private float reverseSpeed;

    /// <summary>
    /// Head look-at target: poi01 when the rider is close enough to it, camPoint otherwise.
    /// </summary>
    private Transform lookPoint;

    public Transform camPoint;

    public Transform poi01;

    /// <summary>
    /// Look-at radius for poi01 in world units. At the default 0 the distance test in Update can
    /// never pass, so the rider keeps looking at camPoint.
    /// </summary>
    public float distanceToPoi = 0f;

    public Transform IK_rightHandTarget;

    public Transform IK_leftHandTarget;

    public Transform IK_rightLegTarget;

    public Transform IK_leftLegTarget;

    public GameObject ragDoll;

    /// <summary>
    /// Keeps one ragdoll per crash; set by createRagDoll and cleared only by restartBike.
    /// </summary>
    private bool ragdollLaunched;

    public Transform fakeCharPhysJoint;

    public GameObject bikeRideOn;

    /// <summary>
    /// The bike's bicycle_code, read for its crashed flag and written when createRagDoll marks a
    /// crash.
    /// </summary>
    private bicycle_code bikeStatusCrashed;

    private GameObject ctrlHub;

    /// <summary>
    /// Source of every input axis and of the restartBike flag read in Update and bikerComeback.
    /// </summary>
    private controlHub outsideControls;

    public GameController game_con;

    public AudioSource audio_;

    public virtual void Start()
    {
        // Requires a scene object named "gameScenario" with a controlHub component, or
        // outsideControls stays unusable.
        ctrlHub = GameObject.Find("gameScenario");
        outsideControls = (controlHub)ctrlHub.GetComponent(typeof(controlHub));
        myAnimator = (Animator)GetComponent(typeof(Animator));
        lookPoint = camPoint;
        bikeStatusCrashed = (bicycle_code)bikeRideOn.GetComponent(typeof(bicycle_code));
        // Layer 2 is the reverse layer that Update later sets to 1 only when reversing slowly, so
        // it starts off.
        myAnimator.SetLayerWeight(2, 0f);
        // GetComponent is called on game_con and audio_ themselves, so both must already be
        // assigned before Start runs.
        game_con = game_con.GetComponent("GameController") as GameController;
        audio_ = audio_.GetComponent("AudioSource") as AudioSource;
    }

    /// <summary>
    /// Unity calls this once per IK pass. layerIndex is not used, so every pass sets the same
    /// goals. A weight of 1 pins a limb to its target and 0 leaves the animation pose alone.
    /// </summary>
    public virtual void OnAnimatorIK(int layerIndex)
    {
        if (IK_rightHandTarget != null)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, IK_rightWeight);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, IK_rightWeight);
            myAnimator.SetIKPosition(AvatarIKGoal.RightHand, IK_rightHandTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.RightHand, IK_rightHandTarget.rotation);
        }
        if (IK_leftHandTarget != null)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, IK_leftWeight);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, IK_leftWeight);
            myAnimator.SetIKPosition(AvatarIKGoal.LeftHand, IK_leftHandTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.LeftHand, IK_leftHandTarget.rotation);
        }
        if (IK_rightLegTarget != null)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, IK_rightLegWeight);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, IK_rightLegWeight);
            myAnimator.SetIKPosition(AvatarIKGoal.RightFoot, IK_rightLegTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.RightFoot, IK_rightLegTarget.rotation);
        }
        if (IK_leftLegTarget != null)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, IK_leftLegWeight);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, IK_leftLegWeight);
            myAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, IK_leftLegTarget.position);
            myAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, IK_leftLegTarget.rotation);
        }
        // lookPoint must be non-null here; it comes from camPoint in Start and from Update
        // afterwards.
        myAnimator.SetLookAtPosition(lookPoint.transform.position);
        // Fixed partial look-at weight, so the head turns toward lookPoint only part of the way.
        myAnimator.SetLookAtWeight(0.35f);
    }

    public virtual void Update()
    {
        float _layerWeight = 0f;
        // Only x and y are copied, so the rider keeps its own z rotation. Without this joint
        // Update returns at once, so no input, crash or speed logic runs at all.
        if (fakeCharPhysJoint)
        {
            Vector3 angles = transform.localEulerAngles;
            angles.x = fakeCharPhysJoint.localEulerAngles.x;
            transform.localEulerAngles = angles;
            angles = transform.localEulerAngles;
            angles.y = fakeCharPhysJoint.localEulerAngles.y;
            transform.localEulerAngles = angles;
        }
        else
            return;
        // Steering left: lean drops by 8 per second but is snapped to the axis value if it goes
        // past it. With Horizontal -0.5 and deltaTime 0.02, lean goes 0, -0.16, -0.32, -0.48, then
        // -0.64 snaps to -0.5. A lean already beyond the axis also snaps back on the next frame.
        if (!(outsideControls.Horizontal >= 0) && !(bikerLeanAngle <= -1f))
        {
            bikerLeanAngle -= 8 * Time.deltaTime;
            if (!(bikerLeanAngle >= outsideControls.Horizontal))
                bikerLeanAngle = outsideControls.Horizontal;
            myAnimator.SetFloat("lean", bikerLeanAngle);
        }
        if (!(outsideControls.Horizontal <= 0) && !(bikerLeanAngle >= 1f))
        {
            bikerLeanAngle += 8 * Time.deltaTime;
            if (!(bikerLeanAngle <= outsideControls.Horizontal))
                bikerLeanAngle = outsideControls.Horizontal;
            myAnimator.SetFloat("lean", bikerLeanAngle);
        }
        // Same easing for forward motion at 3 per second, capped at the Vertical value.
        if (!(outsideControls.Vertical <= 0) && !(bikerMoveAlong >= 1f))
        {
            bikerMoveAlong += 3 * Time.deltaTime;
            if (!(bikerMoveAlong <= outsideControls.Vertical))
                bikerMoveAlong = outsideControls.Vertical;
            myAnimator.SetFloat("moveAlong", bikerMoveAlong);
        }
        if (!(outsideControls.Vertical >= 0) && !(bikerMoveAlong <= -1f))
        {
            bikerMoveAlong -= 3 * Time.deltaTime;
            if (!(bikerMoveAlong >= outsideControls.Vertical))
                bikerMoveAlong = outsideControls.Vertical;
            myAnimator.SetFloat("moveAlong", bikerMoveAlong);
        }
        // Mass shift runs after steering and uses the same snapping, so with both held it wins.
        // With Horizontal -1, HorizontalMassShift -0.3 and deltaTime 0.02, lean goes to -0.28 on
        // the first frame, then to -0.56, which snaps to -0.3.
        if (!(outsideControls.HorizontalMassShift >= 0) && !(bikerLeanAngle <= -1f))
        {
            bikerLeanAngle -= 6 * Time.deltaTime;
            if (!(bikerLeanAngle >= outsideControls.HorizontalMassShift))
                bikerLeanAngle = outsideControls.HorizontalMassShift;
            myAnimator.SetFloat("lean", bikerLeanAngle);
        }
        if (!(outsideControls.HorizontalMassShift <= 0) && !(bikerLeanAngle >= 1f))
        {
            bikerLeanAngle += 6 * Time.deltaTime;
            if (!(bikerLeanAngle <= outsideControls.HorizontalMassShift))
                bikerLeanAngle = outsideControls.HorizontalMassShift;
            myAnimator.SetFloat("lean", bikerLeanAngle);
        }
        if (!(outsideControls.VerticalMassShift <= 0) && !(bikerMoveAlong >= 1f))
        {
            bikerMoveAlong += 3 * Time.deltaTime;
            if (!(bikerMoveAlong <= outsideControls.VerticalMassShift))
                bikerMoveAlong = outsideControls.VerticalMassShift;
            myAnimator.SetFloat("moveAlong", bikerMoveAlong);
        }
        if (!(outsideControls.VerticalMassShift >= 0) && !(bikerMoveAlong <= -1f))
        {
            bikerMoveAlong -= 3 * Time.deltaTime;
            if (!(bikerMoveAlong >= outsideControls.VerticalMassShift))
                bikerMoveAlong = outsideControls.VerticalMassShift;
            myAnimator.SetFloat("moveAlong", bikerMoveAlong);
        }
        // Restart removes the spawned ragdoll by its scene name and shows the rider's skeleton and
        // model again. Clearing ragdollLaunched lets a later crash spawn a new ragdoll.
        if (outsideControls.restartBike)
        {
            GameObject ragDollClone = GameObject.Find("Civilian_Father(Clone)");
            Destroy(ragDollClone);
            Transform Hips = transform.Find("Reference/Hips");
            Hips.gameObject.SetActive(true);
            ragdollLaunched = false;
            Transform riderModel = transform.Find("Model_Father");
            riderModel.transform.gameObject.SetActive(true);
        }
        // Runs after the input steps, so it only acts on parameters whose axes are exactly 0 this
        // frame.
        bikerComeback();
        // createRagDoll checks the same flag again, so a crash that stays set spawns only one
        // ragdoll.
        if ((bikeRideOn.transform.name == "rigid_bike") && bikeStatusCrashed.crashed && !ragdollLaunched)
            createRagDoll();
        // Rider looks at poi01 while strictly closer than distanceToPoi. For example, with
        // distanceToPoi 10 and poi01 7 units away, lookPoint becomes poi01.
        if (poi01.gameObject != null && !(distanceToPoi <= Vector3.Distance(transform.position, poi01.transform.position)))
            lookPoint = poi01;
        else
            lookPoint = camPoint;
        // Speed is velocity times 3.6 (m/s to km/h), rounded to one decimal. For example, 1.5 m/s
        // gives 5.4 km/h, which is above the 5 km/h cutoff used here and in the two checks below.
        if (!(Mathf.Round(bikeRideOn.GetComponent<Rigidbody>().velocity.magnitude * 3.6f * 10) * 0.1f > 5) && !bicycle_code.isReverseOn)
        {
            // Slow and not reversing: reverse layer off, normal playback speed, left foot pinned.
            reverseSpeed = 0;
            myAnimator.SetFloat("reverseSpeed", reverseSpeed);
            myAnimator.SetLayerWeight(2, 0f);
            myAnimator.speed = 1f;
            IK_leftLegWeight = 1;
            // Euler angles run 0 to 360, so these tests mean the bike is within 15 degrees of
            // level in z and 10 degrees in x. When it is tipped further, layer 3 keeps its last
            // weight and the right foot keeps its IK.
            if (bikeRideOn.transform.localEulerAngles.z <= 15 || !(bikeRideOn.transform.localEulerAngles.z < 345))
                if (bikeRideOn.transform.localEulerAngles.x <= 10 || !(bikeRideOn.transform.localEulerAngles.x < 350))
                {
                    // Layer 3 fades out linearly as speed nears 5 km/h. At 0 km/h the weight is 1,
                    // and at 2.0 km/h it is (5 - 2.0) / 5 = 0.6. The right foot is released from
                    // IK so this layer can move it.
                    _layerWeight = (5 - Mathf.Round(bikeRideOn.GetComponent<Rigidbody>().velocity.magnitude * 3.6f * 10) * 0.1f) / 5;
                    myAnimator.SetLayerWeight(3, _layerWeight);
                    IK_rightLegWeight = 0;
                }
        }
        else
        {
            // Grows by a fixed 0.01 per frame, not scaled by deltaTime, and can end slightly above
            // 1.
            if (!(IK_rightLegWeight >= 1))
                IK_rightLegWeight += 0.01f;
        }
        // When reversing slowly, layer 2 takes over and foot IK is dropped. _layerWeight is always
        // 0 in this branch, because it is set only when reverse is off.
        if (!(Mathf.Round(bikeRideOn.GetComponent<Rigidbody>().velocity.magnitude * 3.6f * 10) * 0.1f > 5) && bicycle_code.isReverseOn)
        {
            myAnimator.SetLayerWeight(3, _layerWeight);
            myAnimator.SetLayerWeight(2, 1f);
            IK_rightLegWeight = 0;
            IK_leftLegWeight = 0;
            // The animator float gets the unclamped value; only myAnimator.speed below is capped
            // at 1. With bikeSpeed 6, "reverseSpeed" receives 2 while playback speed is 1.
            reverseSpeed = bicycle_code.bikeSpeed / 3;
            myAnimator.SetFloat("reverseSpeed", reverseSpeed);
            if (!(reverseSpeed < 1f))
                reverseSpeed = 1f;
            myAnimator.speed = reverseSpeed;
        }
        else
        {
            // Above 5 km/h the first branch never set _layerWeight, so layer 3 is turned off here
            // along with the reverse layer, and both feet are pinned again.
            if (!(Mathf.Round(bikeRideOn.GetComponent<Rigidbody>().velocity.magnitude * 3.6f * 10) * 0.1f <= 5))
            {
                reverseSpeed = 0;
                myAnimator.SetFloat("reverseSpeed", reverseSpeed);
                myAnimator.SetLayerWeight(3, _layerWeight);
                myAnimator.SetLayerWeight(2, 0f);
                myAnimator.speed = 1f;
                IK_rightLegWeight = 1;
                IK_leftLegWeight = 1;
            }
        }
    }

    /// <summary>
    /// Recentres each parameter only when both of its axes are exactly zero: lean at 6 per second
    /// and moveAlong at 2 per second. The clamp to 0 stops overshoot, so a lean of 0.05 with
    /// deltaTime 0.02 lands on 0 instead of -0.07.
    /// </summary>
    public virtual void bikerComeback()
    {
        if (outsideControls.Horizontal == 0 && outsideControls.HorizontalMassShift == 0)
        {
            if (!(bikerLeanAngle <= 0))
            {
                bikerLeanAngle -= 6 * Time.deltaTime;
                if (!(bikerLeanAngle >= 0))
                    bikerLeanAngle = 0;
                myAnimator.SetFloat("lean", bikerLeanAngle);
            }
            if (!(bikerLeanAngle >= 0))
            {
                bikerLeanAngle += 6 * Time.deltaTime;
                if (!(bikerLeanAngle <= 0))
                    bikerLeanAngle = 0;
                myAnimator.SetFloat("lean", bikerLeanAngle);
            }
        }
        if (outsideControls.Vertical == 0 && outsideControls.VerticalMassShift == 0)
        {
            if (!(bikerMoveAlong <= 0))
            {
                bikerMoveAlong -= 2 * Time.deltaTime;
                if (!(bikerMoveAlong >= 0))
                    bikerMoveAlong = 0;
                myAnimator.SetFloat("moveAlong", bikerMoveAlong);
            }
            if (!(bikerMoveAlong >= 0))
            {
                bikerMoveAlong += 2 * Time.deltaTime;
                if (!(bikerMoveAlong <= 0))
                    bikerMoveAlong = 0;
                myAnimator.SetFloat("moveAlong", bikerMoveAlong);
            }
        }
    }

    /// <summary>
    /// All eleven bone paths must exist under both this rider and the ragDoll prefab;
    /// Transform.Find returns null for a missing path.
    /// </summary>
    public virtual void createRagDoll()
    {
        if (!ragdollLaunched)
        {
            Transform Hips = transform.Find("Reference/Hips");
            Transform Spine = transform.Find("Reference/Hips/Spine");
            Transform Head = transform.Find("Reference/Hips/Spine/Spine1/Spine2/Neck/Head");
            Transform LeftArm = transform.Find("Reference/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm");
            Transform LeftForeArm = transform.Find("Reference/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm");
            Transform RightArm = transform.Find("Reference/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm");
            Transform RightForeArm = transform.Find("Reference/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm");
            Transform LeftUpLeg = transform.Find("Reference/Hips/LeftUpLeg");
            Transform LeftLeg = transform.Find("Reference/Hips/LeftUpLeg/LeftLeg");
            Transform RightUpLeg = transform.Find("Reference/Hips/RightUpLeg");
            Transform RightLeg = transform.Find("Reference/Hips/RightUpLeg/RightLeg");
            // Local bone rotations are captured before anything is hidden so the ragdoll starts in
            // the rider's current pose.
            Quaternion rot_Hips = Hips.transform.localRotation;
            Quaternion rot_Spine = Spine.transform.localRotation;
            Quaternion rot_Head = Head.transform.localRotation;
            Quaternion rot_lArm = LeftArm.transform.localRotation;
            Quaternion rot_lForeArm = LeftForeArm.transform.localRotation;
            Quaternion rot_rArm = RightArm.transform.localRotation;
            Quaternion rot_rForeArm = RightForeArm.transform.localRotation;
            Quaternion rot_lUPLeg = LeftUpLeg.transform.localRotation;
            Quaternion rot_lLeg = LeftLeg.transform.localRotation;
            Quaternion rot_rUPLeg = RightUpLeg.transform.localRotation;
            Quaternion rot_rLeg = RightLeg.transform.localRotation;
            Vector3 _position = transform.position;
            Quaternion _rotation = transform.rotation;
            Hips.gameObject.SetActive(false);
            Transform riderModel = transform.Find("Model_Father");
            riderModel.transform.gameObject.SetActive(false);
            Debug.Log(RuntimeServices.op_Addition("fals", Hips.gameObject.name));
            // The crash sound plays and the level fails before the ragdoll exists.
            audio_.Play();
            game_con.LevelFailed();
            // The pose goes onto the spawned clone, so the prefab keeps its own.
            GameObject ragDollClone = Instantiate(ragDoll, _position, _rotation);
            Transform DRG_Hips = ragDollClone.transform.Find("Reference/Hips");
            Transform DRG_Spine = ragDollClone.transform.Find("Reference/Hips/Spine");
            Transform DRG_Head = ragDollClone.transform.Find("Reference/Hips/Spine/Spine1/Spine2/Neck/Head");
            Transform DRG_LeftArm = ragDollClone.transform.Find("Reference/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm");
            Transform DRG_LeftForeArm = ragDollClone.transform.Find("Reference/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm");
            Transform DRG_RightArm = ragDollClone.transform.Find("Reference/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm");
            Transform DRG_RightForeArm = ragDollClone.transform.Find("Reference/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm");
            Transform DRG_LeftUpLeg = ragDollClone.transform.Find("Reference/Hips/LeftUpLeg");
            Transform DRG_LeftLeg = ragDollClone.transform.Find("Reference/Hips/LeftUpLeg/LeftLeg");
            Transform DRG_RightUpLeg = ragDollClone.transform.Find("Reference/Hips/RightUpLeg");
            Transform DRG_RightLeg = ragDollClone.transform.Find("Reference/Hips/RightUpLeg/RightLeg");
            DRG_Hips.localRotation = rot_Hips;
            DRG_Spine.localRotation = rot_Spine;
            DRG_Head.localRotation = rot_Head;
            DRG_LeftArm.localRotation = rot_lArm;
            DRG_LeftForeArm.localRotation = rot_lForeArm;
            DRG_RightArm.localRotation = rot_rArm;
            DRG_RightForeArm.localRotation = rot_rForeArm;
            DRG_LeftUpLeg.localRotation = rot_lUPLeg;
            DRG_LeftLeg.localRotation = rot_lLeg;
            DRG_RightUpLeg.localRotation = rot_rUPLeg;
            DRG_RightLeg.localRotation = rot_rLeg;
            // Setting the flag here, after the pose is copied, is what stops Update from spawning
            // a second ragdoll on later frames.
            ragdollLaunched = true;
            // When called while the bike is not yet marked crashed, this marks it crashed and
            // lowers its centre of mass to 0.2 below its origin.
            if ((bikeRideOn.transform.name == "rigid_bike") && !bikeStatusCrashed.crashed)
            {
                bikeStatusCrashed.crashed = true;
                bikeStatusCrashed.GetComponent<Rigidbody>().centerOfMass = new Vector3(0, -0.2f, 0);
            }
        }
    }

    /// <summary>
    /// Compares the passed object against fixed names through Boo's runtime equality. Each match
    /// sets its animator trigger, and an unmatched value does nothing.
    /// </summary>
    public virtual void PlayA(object stunt)
    {
        if (RuntimeServices.EqualityOperator(stunt, "bannyhope"))
            myAnimator.SetTrigger("bunnyHop");
        if (RuntimeServices.EqualityOperator(stunt, "manual"))
            myAnimator.SetTrigger("manual");
        if (RuntimeServices.EqualityOperator(stunt, "backflip360"))
            myAnimator.SetTrigger("backflip360");
        if (RuntimeServices.EqualityOperator(stunt, "rightflip180"))
            myAnimator.SetTrigger("rightflip180");
    }
}
