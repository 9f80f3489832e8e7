// Each test builds a fresh scene through the example and runs the scripts in src/ as the example joins them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scene and bicycle_code's speed and reverse flag are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Every bone a crash copy must match: the five chains plus the hips that they branch from.
    /// </summary>
    private static readonly string[] CopiedBones = BikeScene.BonePaths.Append("Reference/Hips").ToArray();

    private static void Frames(BikeScene s, int n)
    {
        for (; n > 0; n--)
            s.Frame();
    }

    /// <summary>
    /// The clones are matched by name in SceneObjects, so a destroyed clone no longer counts.
    /// </summary>
    private static GameObject[] Clones() => GameObject.SceneObjects.Where(g => g.name == "Civilian_Father(Clone)").ToArray();

    // Turns the rider's bones as its animation would, crashes the bike and checks the clone's pose; the
    // prefab keeps its own.
    private static void CrashInPose(BikeScene s, float angle)
    {
        // Each bone gets its own rotation, with y set to its path length, so a pose copied onto
        // the wrong bone mismatches. For example, the Head path is 44 characters long, so with
        // angle 40 it gets (40, 44, 0).
        foreach (string path in CopiedBones)
            s.rider.transform.Find(path).localEulerAngles = new Vector3(angle, path.Length, 0);
        // A roll of 70 lies between 60 and 300, so bicycle_code sets crashed. The yaw of 30 is
        // what a later restart must keep.
        s.bike.transform.localEulerAngles = new Vector3(5, 30, 70);
        // Over two frames, Assert.Single proves that the ragdoll is spawned once, not on every
        // frame while the bike is crashed.
        Frames(s, 2);
        GameObject clone = Assert.Single(Clones());
        Assert.Equal(s.rider.transform.position, clone.transform.position);
        foreach (string path in CopiedBones)
            Assert.Equal(s.rider.transform.Find(path).localRotation, clone.transform.Find(path).localRotation);
        // The prefab's hips stay at identity: the pose went to the clone, not to the prefab.
        Assert.Equal(Quaternion.identity, s.rider.ragDoll.transform.Find("Reference/Hips").localRotation);
    }

    private static bool BodyShown(BikeScene s) =>
        s.rider.transform.Find("Reference/Hips").gameObject.activeSelf && s.rider.transform.Find("Model_Father").gameObject.activeSelf;

    [Fact]
    public void WaypointDrawsYellowSphere()
    {
        BikeScene s = new BikeScene();
        // Drawn is static and keeps the spheres from other tests unless it is cleared.
        Gizmos.Drawn.Clear();
        s.waypoints[1].OnDrawGizmos();
        Assert.Equal((Color.yellow, s.waypoints[1].transform.position, 0.5f), Assert.Single(Gizmos.Drawn));
    }

    [Fact]
    public void JumpButtonHopsTheFirstActiveBiker()
    {
        BikeScene s = new BikeScene();
        s.jump.Biker_Green.gameObject.SetActive(false);
        s.jump.Biker_Yellow.gameObject.SetActive(true);
        s.jump.Biker_Red.gameObject.SetActive(true);
        StringWriter log = new StringWriter();
        // Debug.Log writes to Console, so redirecting Console captures the log.
        Console.SetOut(log);
        s.jump.Biker_Jump();
        // This is the yellow controls' ToString (name, then type in brackets) followed by Yellow.
        // Green is inactive and so is passed over.
        Assert.Equal("Biker_Yellow (pedalControls)Yellow", log.ToString().Trim());
        Assert.True(s.animator.GetBool("bunnyHop"));
        // The jump force of 100 at 0.02 s with mass 1 gives the bike a y velocity of 2.
        Assert.True(s.bikeBody.velocity.y > 0);
    }

    [Fact]
    public void RiderFollowsTheControls()
    {
        BikeScene s = new BikeScene();
        // The rider takes the joint's pitch and yaw and keeps its own roll of 5, hence (10, 20,
        // 5).
        s.rider.fakeCharPhysJoint.localEulerAngles = new Vector3(10, 20, 0);
        s.rider.transform.localEulerAngles = new Vector3(0, 0, 5);
        (s.hub.Horizontal, s.hub.Vertical) = (1, -0.5f);
        Frames(s, 5);
        Assert.Equal(new Vector3(10, 20, 5), s.rider.transform.localEulerAngles);
        // With the controls held, lean moves 0.16 a frame (8 per second) and moveAlong 0.06 a
        // frame (3 per second), so five frames give 0.8 and -0.3.
        Assert.Equal(0.8f, s.animator.GetFloat("lean"), 3);
        Assert.Equal(-0.3f, s.animator.GetFloat("moveAlong"), 3);
        Frames(s, 5);
        // Five more frames would overshoot, so the values stop at the inputs 1 and -0.5.
        Assert.Equal(1f, s.animator.GetFloat("lean"), 3);
        Assert.Equal(-0.5f, s.animator.GetFloat("moveAlong"), 3);
        // The mass shift moves them at 6/s and 3/s; with all inputs at 0 they ease back at 6/s and 2/s.
        (s.hub.Horizontal, s.hub.Vertical, s.hub.HorizontalMassShift, s.hub.VerticalMassShift) = (0, 0, -1, 1);
        Frames(s, 1);
        // The mass shift takes lean from 1 down by 0.12 and moveAlong from -0.5 up by 0.06 in one
        // frame.
        Assert.Equal(0.88f, s.animator.GetFloat("lean"), 3);
        Assert.Equal(-0.44f, s.animator.GetFloat("moveAlong"), 3);
        (s.hub.HorizontalMassShift, s.hub.VerticalMassShift) = (0, 0);
        Frames(s, 1);
        // Easing back takes 0.12 off lean but only 0.04 off moveAlong.
        Assert.Equal(0.76f, s.animator.GetFloat("lean"), 3);
        Assert.Equal(-0.40f, s.animator.GetFloat("moveAlong"), 3);
    }

    [Fact]
    public void LimbsGoToTheirTargetsAndTheRiderLooksAtCamOrPoi()
    {
        BikeScene s = new BikeScene();
        // With no left-hand target, that goal's weight stays 0 while the other three goals get
        // weight 1 and their target's position and rotation.
        s.rider.IK_leftHandTarget = null;
        s.rider.IK_rightHandTarget.localEulerAngles = new Vector3(0, 90, 0);
        s.bikeBody.velocity = new Vector3(0, 0, 10);
        Frames(s, 1);
        foreach (var (goal, target) in new[] { (AvatarIKGoal.RightHand, s.rider.IK_rightHandTarget),
                     (AvatarIKGoal.RightFoot, s.rider.IK_rightLegTarget), (AvatarIKGoal.LeftFoot, s.rider.IK_leftLegTarget) })
        {
            Assert.Equal((1f, 1f), (s.animator.GetIKPositionWeight(goal), s.animator.GetIKRotationWeight(goal)));
            Assert.Equal((target.position, target.rotation), (s.animator.GetIKPosition(goal), s.animator.GetIKRotation(goal)));
        }
        Assert.Equal(0f, s.animator.GetIKPositionWeight(AvatarIKGoal.LeftHand));
        Assert.Equal((s.rider.camPoint.position, 0.35f), (s.animator.lookAtPosition, s.animator.lookAtWeight));
        // With distanceToPoi at 25, the gaze is expected to move to poi01, which BikeScene placed
        // at (0, 1, 20).
        s.rider.distanceToPoi = 25;
        Frames(s, 1);
        Assert.Equal(s.rider.poi01.position, s.animator.lookAtPosition);
    }

    [Fact]
    public void SlowBikeStopsOrReversesTheRider()
    {
        BikeScene s = new BikeScene();
        // This gives 2.5 km/h. Layer 3 is expected at half weight and the right foot's IK off.
        s.bikeBody.velocity = new Vector3(0, 0, 2.5f / 3.6f);
        Frames(s, 1);
        Assert.Equal(0.5f, s.animator.GetLayerWeight(3), 3);
        Assert.Equal(0f, s.animator.GetIKPositionWeight(AvatarIKGoal.RightFoot));
        s.hub.Vertical = -1;
        // 4.5 km/h with Vertical at -1 sets isReverseOn, since the speed is at most 5.
        s.bikeBody.velocity = new Vector3(0, 0, -4.5f / 3.6f);
        Frames(s, 1);
        Assert.Equal((1f, 0f), (s.animator.GetLayerWeight(2), s.animator.GetLayerWeight(3)));
        Assert.Equal((1.5f, 1f), (s.animator.GetFloat("reverseSpeed"), s.animator.speed));
        Assert.Equal((0f, 0f), (s.animator.GetIKPositionWeight(AvatarIKGoal.RightFoot), s.animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot)));
        // 5 m/s is 18 km/h, above 5, so the bike no longer counts as reversing although Vertical
        // is still -1.
        s.bikeBody.velocity = new Vector3(0, 0, -5);
        Frames(s, 1);
        Assert.Equal((0f, 0f, 1f), (s.animator.GetFloat("reverseSpeed"), s.animator.GetLayerWeight(2), s.animator.speed));
        Assert.Equal((1f, 1f), (s.animator.GetIKPositionWeight(AvatarIKGoal.RightFoot), s.animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot)));
        // Reverse let go while still slow: the rider leaves the reverse pose.
        s.bikeBody.velocity = new Vector3(0, 0, -1.5f / 3.6f);
        Frames(s, 1);
        s.hub.Vertical = 0;
        Frames(s, 1);
        Assert.Equal((0f, 1f, 1f), (s.animator.GetLayerWeight(2), s.animator.speed, s.animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot)));
    }

    [Fact]
    public void CrashSpawnsTheRagdollInTheRidersPoseOnce()
    {
        BikeScene s = new BikeScene();
        // The clone must appear at this position, not at the origin.
        s.rider.transform.position = new Vector3(1, 0, 2);
        CrashInPose(s, 40);
        Assert.True(s.bike.crashed);
        Assert.False(BodyShown(s));
        Assert.True(s.crashSound.isPlaying);
        Assert.True(s.failedPanel.activeSelf);
    }

    [Fact]
    public void RestartClearsTheCrashAndAllowsAnother()
    {
        BikeScene s = new BikeScene();
        CrashInPose(s, 40);
        // Set before the frame. Frame clears it afterwards, so it acts once.
        s.hub.restartBike = true;
        Frames(s, 1);
        Assert.Empty(Clones());
        Assert.True(BodyShown(s));
        Assert.False(s.bike.crashed);
        // bicycle_code zeroes the roll and pitch but keeps the yaw of 30.
        Assert.Equal(new Vector3(0, 30, 0), s.bike.transform.localEulerAngles);
        // A second crash in a different pose must spawn a fresh clone, and Assert.Single shows
        // that the old clone is gone.
        CrashInPose(s, 80);
    }

    [Fact]
    public void StuntsSetTheirTriggersAndNothingElse()
    {
        BikeScene s = new BikeScene();
        string[] triggers = { "bunnyHop", "manual", "backflip360", "rightflip180" };
        // A stunt name that is not known sets none of the four triggers.
        s.rider.PlayA("wheelie");
        Assert.DoesNotContain(triggers, s.animator.GetBool);
        // The stunt "bannyhope" is expected to set the trigger "bunnyHop".
        foreach (var (stunt, trigger) in new[] { "bannyhope", "manual", "backflip360", "rightflip180" }.Zip(triggers))
        {
            s.rider.PlayA(stunt);
            Assert.True(s.animator.GetBool(trigger));
        }
    }

    [Fact]
    public void WithoutTheJointUpdateDoesNothing()
    {
        BikeScene s = new BikeScene();
        // With no joint, the rider is expected to do nothing, even when a roll of 70 crashes the
        // bike.
        s.rider.fakeCharPhysJoint = null;
        s.hub.Horizontal = 1;
        s.bike.transform.localEulerAngles = new Vector3(0, 0, 70);
        Frames(s, 1);
        Assert.Equal(0f, s.animator.GetFloat("lean"));
        Assert.Empty(Clones());
    }

    [Fact]
    public void OnlyACrashedRigidBikeSpawnsTheRagdoll()
    {
        BikeScene s = new BikeScene();
        // The bike still crashes at a roll of 70, but under another name no ragdoll and no failed
        // panel are expected.
        s.bike.gameObject.name = "other_bike";
        s.bike.transform.localEulerAngles = new Vector3(0, 0, 70);
        Frames(s, 1);
        Assert.Empty(Clones());
        Assert.False(s.failedPanel.activeSelf);
    }

    [Fact]
    public void RagdollWithoutACrashMarksTheBikeCrashed()
    {
        BikeScene s = new BikeScene();
        // Calling createRagDoll directly is expected to mark the bike crashed and lower its centre
        // of mass to (0, -0.2, 0).
        s.rider.createRagDoll();
        Assert.True(s.bike.crashed);
        Assert.Equal(new Vector3(0, -0.2f, 0), s.bikeBody.centerOfMass);
    }

    [Fact]
    public void JumpWithNoActiveBikerDoesNothing()
    {
        BikeScene s = new BikeScene();
        s.jump.Biker_Green.gameObject.SetActive(false);
        s.jump.Biker_Jump();
        Assert.False(s.animator.GetBool("bunnyHop"));
        // No force was added, so the velocity stays at zero.
        Assert.Equal(Vector3.zero, s.bikeBody.velocity);
    }

    [Fact]
    public void BikeFallsPastSixtyDegreesOfRollAndStaysDown()
    {
        BikeScene s = new BikeScene();
        s.bike.transform.localEulerAngles = new Vector3(0, 0, 50);
        Frames(s, 1);
        Assert.False(s.bike.crashed);
        // -70 wraps to 290, which lies between 60 and 300, so this frame crashes the bike.
        s.bike.transform.localEulerAngles = new Vector3(0, 0, -70);
        Frames(s, 1);
        s.bike.transform.localEulerAngles = Vector3.zero;
        // An upright bike stays crashed, because only restartBike clears the flag.
        Frames(s, 1);
        Assert.True(s.bike.crashed);
    }
}
