// The example: builds the scene, then reads one command a line from standard input and prints a status
// line after each. The commands are listed in the README.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// One scene serves the whole run, so each command acts on the state that earlier commands left.
BikeScene scene = new BikeScene();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Runs of spaces yield no empty words. A blank line is skipped and prints no status.
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0)
        continue;
    try
    {
        // False means an unknown word or a wrong word count, for example "speed" with no value. No
        // status is printed then.
        if (!Run(w))
        {
            Console.WriteLine("unknown command: " + line);
            continue;
        }
    }
    catch (FormatException)
    {
        // Nothing has changed at this point, because every case parses all its numbers before it
        // assigns anything or runs a frame.
        Console.WriteLine("malformed command: " + line);
        continue;
    }
    Console.WriteLine(Status());
}

// The invariant culture makes "1.5" parse the same way under any system locale.
float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

bool Run(string[] w)
{
    controlHub hub = scene.hub;
    Transform bike = scene.bike.transform;
    switch (w[0], w.Length)
    {
        case ("controls", 5):
            (hub.Horizontal, hub.Vertical, hub.HorizontalMassShift, hub.VerticalMassShift) = (F(w[1]), F(w[2]), F(w[3]), F(w[4]));
            return true;
        case ("speed", 2):
            // The value is typed in km/h and stored in m/s along z. "speed 36" gives 10 m/s, which
            // bicycle_code reports back as 36 km/h.
            scene.bikeBody.velocity = new Vector3(0, 0, F(w[1]) / 3.6f);
            return true;
        case ("tilt", 3):
            // The arguments are roll, then pitch, and the heading is kept. "tilt 70 0" sets a roll
            // of 70, which is past the 60° limit, so the next frame crashes the bike.
            bike.localEulerAngles = new Vector3(F(w[2]), bike.localEulerAngles.y, F(w[1]));
            return true;
        case ("frames", 2):
            // A count of zero or less runs no frame.
            for (int i = int.Parse(w[1]); i > 0; i--)
                scene.Frame();
            return true;
        case ("restart", 1):
            hub.restartBike = true;
            return true;
        case ("riders", 4):
            // "1" shows a biker; any other word hides it.
            scene.jump.Biker_Green.gameObject.SetActive(w[1] == "1");
            scene.jump.Biker_Yellow.gameObject.SetActive(w[2] == "1");
            scene.jump.Biker_Red.gameObject.SetActive(w[3] == "1");
            return true;
        case ("jump", 1):
            scene.jump.Biker_Jump();
            return true;
        case ("stunt", 2):
            scene.rider.PlayA(w[1]);
            return true;
        case ("gizmos", 1):
            // Drawn is static and only grows, so it is emptied first to print just this command's
            // spheres.
            Gizmos.Drawn.Clear();
            foreach (DrawWaypoints waypoint in scene.waypoints)
                waypoint.OnDrawGizmos();
            foreach (var (color, center, radius) in Gizmos.Drawn)
                Console.WriteLine($"sphere {color} at {center} radius {radius}");
            return true;
    }
    return false;
}

string Status()
{
    Animator a = scene.animator;
    Transform rider = scene.rider.transform;
    // Any look-at point other than poi01's position is reported as camPoint.
    string gaze = a.lookAtPosition.Equals(scene.rider.poi01.position) ? "poi01" : "camPoint";
    // Triggers stay set in this Animator, so the list holds every stunt played since the scene was
    // built.
    string triggers = string.Join(",", new[] { "bunnyHop", "manual", "backflip360", "rightflip180" }.Where(a.GetBool));
    return string.Format(CultureInfo.InvariantCulture,
        "lean {0:F2} moveAlong {1:F2} reverseSpeed {2:F2} animSpeed {3:F2} layer2 {4:F2} layer3 {5:F2} rightFootIK {6:F2} gaze {7} ({8:F2}) | " +
        "bike {9:F1} km/h reversing {10} crashed {11} | body {12} ragdoll {13} sound {14} failedPanel {15} | triggers {16}",
        a.GetFloat("lean"), a.GetFloat("moveAlong"), a.GetFloat("reverseSpeed"), a.speed, a.GetLayerWeight(2), a.GetLayerWeight(3),
        a.GetIKPositionWeight(AvatarIKGoal.RightFoot), gaze, a.lookAtWeight, bicycle_code.bikeSpeed, bicycle_code.isReverseOn,
        scene.bike.crashed, rider.Find("Reference/Hips").gameObject.activeSelf && rider.Find("Model_Father").gameObject.activeSelf,
        GameObject.Find("Civilian_Father(Clone)") != null, scene.crashSound.isPlaying, scene.failedPanel.activeSelf,
        triggers == "" ? "none" : triggers);
}
