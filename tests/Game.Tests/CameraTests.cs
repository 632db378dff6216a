/*
 * Checks three camera components by building each on new GameObjects, stepping the engine one
 * frame at a time with EngineHost and reading the result back. MapCameraMgr should switch its
 * camera on and off in a fixed cycle. LookAtTarget should ease its forward toward a target over
 * many frames. MouseRotator should turn a target's heading while the mouse drags across its
 * collider, then slow down after release. Yaw turns a transform's forward into a heading in
 * degrees, so each rotation can be asserted as a plain number.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    [Fact]
    public void MapCameraMgrRendersOneFrameInMaxPlusOne()
    {
        var cam = new GameObject("MapCamera", typeof(Camera)).GetComponent<Camera>();
        var mgr = cam.gameObject.AddComponent<MapCameraMgr>();
        mgr.cam = cam;
        // With max 2 the pattern repeats every three frames: the camera is on for one frame, then
        // off for two, so it renders one frame in max + 1.
        mgr.max = 2;
        var seen = new List<bool>();
        // Each frame runs before its sample is taken, so seen records the state the component
        // leaves after that frame.
        for (int i = 0; i < 7; i++) { EngineHost.RunFrames(1); seen.Add(cam.enabled); }

        Assert.Equal(new[] { true, false, false, true, false, false, true }, seen);
    }

    [Fact]
    public void LookAtTargetEasesItsForwardTowardTheTarget()
    {
        var target = new GameObject("Car");
        target.transform.position = new Vector3(10f, 0f, 0f);
        var look = new GameObject("Camera").AddComponent<LookAtTarget>();
        look.target = target.transform;

        EngineHost.RunFrames(1);
        float first = Vector3.Angle(look.transform.forward, Vector3.right);
        // A new object faces +z, which is 90 degrees from the target's direction. After one frame
        // the angle must be below 89.5, so it has started turning, but above 80, so it has not
        // snapped.
        Assert.InRange(first, 80f, 89.5f);
        EngineHost.RunFrames(600);
        // After 600 frames the easing must have closed the gap to under a degree.
        Assert.True(Vector3.Angle(look.transform.forward, Vector3.right) < 1f);
    }

    /// <summary>
    /// Atan2(x, z) measures heading about the y axis from +z. A forward of +z gives 0, and turning
    /// toward -x gives negative degrees.
    /// </summary>
    static float Yaw(Transform t) { return (float)System.Math.Atan2(t.forward.x, t.forward.z) * Mathf.Rad2Deg; }

    [Fact]
    public void MouseRotatorSpinsTheTargetWhileDraggingItsColliderThenCoastsToAStop()
    {
        var cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 1f, -10f);
        var car = new GameObject("Car");
        var rotator = EngineHost.Build(() =>
        {
            var go = new GameObject("Turntable", typeof(CapsuleCollider));
            go.transform.position = new Vector3(0f, 1f, 0f);
            var r = go.AddComponent<MouseRotator>();
            r.target = car.transform;
            return r;
        });
        // Every move in the drag keeps y at 360 so only x changes. The press at x 640 lands on the
        // capsule, as the dragging assertion below confirms.
        System.Action<float> mouse = x => EngineHost.SetMousePosition(new Vector3(x, 360f, 0f));

        // A press that misses the collider does not drag.
        EngineHost.SetMousePosition(new Vector3(10f, 10f, 0f));
        EngineHost.SetMouseButton(0, true);
        EngineHost.RunFrames(1);
        EngineHost.SetMousePosition(new Vector3(60f, 10f, 0f));
        EngineHost.RunFrames(1);
        EngineHost.SetMouseButton(0, false);
        EngineHost.RunFrames(1);
        Assert.False(rotator.dragging);
        Assert.Equal(0f, Yaw(car.transform), 3);

        mouse(640f);
        EngineHost.SetMouseButton(0, true);
        EngineHost.RunFrames(1);
        Assert.True(rotator.dragging);
        mouse(646f);
        EngineHost.RunFrames(1);
        // Half the mouse move, in degrees a frame.
        Assert.Equal(-3f, Yaw(car.transform), 2);
        // A 54-pixel move would turn 27 degrees at half rate. The clamp limits this frame's turn
        // to 5, so the yaw goes from -3 to -8.
        mouse(700f);
        EngineHost.RunFrames(1);
        // Clamped to maxForce 5.
        Assert.Equal(-8f, Yaw(car.transform), 2);

        EngineHost.SetMouseButton(0, false);
        EngineHost.RunFrames(1);
        Assert.False(rotator.dragging);
        float released = Yaw(car.transform);
        EngineHost.RunFrames(120);
        float coasted = Yaw(car.transform);
        // After release the target keeps turning the same way for a while, so its heading grows
        // more negative.
        Assert.True(coasted < released);
        EngineHost.RunFrames(60);
        // After 60 more frames the heading has stopped changing to one decimal, so the coast has
        // come to rest.
        Assert.Equal(coasted, Yaw(car.transform), 1);
    }
}
