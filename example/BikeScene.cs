// The engine's part: the scene as the editor would build it, with the inspector fields set, Start once
// on each component, and the frame loop. The game's classes in src/ do the rest.
using System.Linq;
using UnityEngine;

public class BikeScene
{
    /// <summary>
    /// Bones builds these chains under the rider and under the ragdoll prefab. Paths that share a
    /// prefix, such as Reference/Hips/Spine, share those bones, so each bone is made once per root.
    /// </summary>
    public static readonly string[] BonePaths =
    {
        "Reference/Hips/Spine/Spine1/Spine2/Neck/Head",
        "Reference/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm",
        "Reference/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm",
        "Reference/Hips/LeftUpLeg/LeftLeg",
        "Reference/Hips/RightUpLeg/RightLeg",
    };

    public readonly controlHub hub;
    public readonly GameObject failedPanel;
    public readonly Rigidbody bikeBody;
    public readonly bicycle_code bike;
    public readonly biker_logic_mecanim rider;
    public readonly Animator animator;
    public readonly AudioSource crashSound;
    public readonly Jump jump;
    public readonly DrawWaypoints[] waypoints;

    public BikeScene()
    {
        // SceneObjects is static. Without clearing it, a second scene, as in the tests, would find
        // the previous scene's gameScenario and ragdoll clones by name.
        GameObject.SceneObjects.Clear();
        // Both steps are 0.02 s, so one Frame is 0.02 s of game time whichever step a script
        // reads.
        Time.deltaTime = Time.fixedDeltaTime = 0.02f;

        // bicycle_code.Start finds its controlHub by looking up an active object with exactly this
        // name.
        GameObject scenario = new GameObject("gameScenario");
        hub = scenario.AddComponent<controlHub>();
        GameController gameController = scenario.AddComponent<GameController>();
        // The panel starts hidden. The status line and the tests read its activeSelf as the sign
        // that LevelFailed ran.
        gameController.levelFailedPanel = failedPanel = new GameObject("LevelFailedPanel");
        failedPanel.SetActive(false);

        // A test renames this object and then expects no ragdoll and no failed panel after a
        // crash, so the name matters.
        GameObject bikeObject = new GameObject("rigid_bike");
        bikeBody = bikeObject.AddComponent<Rigidbody>();
        bike = bikeObject.AddComponent<bicycle_code>();

        GameObject riderObject = new GameObject("biker");
        animator = riderObject.AddComponent<Animator>();
        rider = riderObject.AddComponent<biker_logic_mecanim>();
        crashSound = riderObject.AddComponent<AudioSource>();
        // Reference/Hips and Model_Father are the two children whose activeSelf the status line
        // and the tests read as the rider's body being shown.
        Bones(riderObject.transform);
        Child(riderObject.transform, "Model_Father");
        rider.camPoint = Place("camPoint", new Vector3(0, 2, -4));
        rider.poi01 = Place("poi01", new Vector3(0, 1, 20));
        rider.fakeCharPhysJoint = Place("fakeCharPhysJoint", new Vector3(0, 1, 0));
        rider.IK_rightHandTarget = Place("IK_rightHandTarget", new Vector3(0.3f, 1.1f, 0.5f));
        rider.IK_leftHandTarget = Place("IK_leftHandTarget", new Vector3(-0.3f, 1.1f, 0.5f));
        rider.IK_rightLegTarget = Place("IK_rightLegTarget", new Vector3(0.2f, 0.3f, 0));
        rider.IK_leftLegTarget = Place("IK_leftLegTarget", new Vector3(-0.2f, 0.3f, 0));
        rider.bikeRideOn = bikeObject;
        rider.game_con = gameController;
        rider.audio_ = crashSound;
        // The prefab: the engine keeps it outside the scene; here it is an object that nothing finds.
        rider.ragDoll = new GameObject("Civilian_Father");
        // The prefab gets the same bones so that a crash copy can be compared bone by bone. The
        // tests expect the prefab's own hips to stay unrotated.
        Bones(rider.ragDoll.transform);

        jump = new GameObject("JumpButton").AddComponent<Jump>();
        // Only Biker_Green starts active. The tests expect Biker_Jump to act on the first active
        // biker and to do nothing when none is active.
        jump.Biker_Green = Biker("Biker_Green", true);
        jump.Biker_Yellow = Biker("Biker_Yellow", false);
        jump.Biker_Red = Biker("Biker_Red", false);

        waypoints = new[] { Place("Waypoint1", new Vector3(0, 0, 10)), Place("Waypoint2", new Vector3(5, 0, 20)) }
            .Select(w => w.gameObject.AddComponent<DrawWaypoints>()).ToArray();

        // Start runs by hand only after every field above is set, because the scripts read those
        // references.
        bike.Start();
        rider.Start();
        jump.Start();
    }

    // One frame: the bike, then the rider, then the Animator's IK pass. restartBike lasts one frame.
    public void Frame()
    {
        bike.Update();
        rider.Update();
        rider.OnAnimatorIK(0);
        // Cleared only after both scripts have seen it. If it stayed set, bicycle_code would clear
        // crashed and stand the bike up again on every later frame.
        hub.restartBike = false;
    }

    private pedalControls Biker(string name, bool active)
    {
        pedalControls controls = new GameObject(name).AddComponent<pedalControls>();
        controls.biker = rider;
        controls.bike = bikeBody;
        controls.gameObject.SetActive(active);
        return controls;
    }

    private static Transform Place(string name, Vector3 position)
    {
        Transform t = new GameObject(name).transform;
        t.position = position;
        return t;
    }

    private static void Bones(Transform root)
    {
        foreach (string path in BonePaths)
        {
            Transform t = root;
            foreach (string bone in path.Split('/'))
                t = t.Find(bone) ?? Child(t, bone);
        }
    }

    private static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent);
        return t;
    }
}
