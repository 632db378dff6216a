/*
 * Tests the collision-driven components. Each test places colliders with the shared Obj helper,
 * drives a resting or moving body into them with Car, then runs physics frames. It covers the
 * ColliderCallbacks event relay, pieces that break off or detach from their parent when hit, a
 * sound and sparks that respond only to the CAR layer, the frozen snowman, the Walls obstacle
 * picker, and RagdollMgr's switch between animated and physics-driven bones. detachedCount is
 * bumped by the OnDettach handler that Board installs. xUnit builds a new class instance for each
 * test, so the count starts at zero every time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CollisionTests : GameTest
{
    /// <summary>
    /// Looked up by name on each use. LayerMask.NameToLayer returns -1 for a name the project does
    /// not define.
    /// </summary>
    static int CarLayer { get { return LayerMask.NameToLayer("CAR"); } }

    [Fact]
    public void ColliderCallbacksRelaysEnterStayAndExitWithTheOtherCollider()
    {
        var wall = Obj("Wall", Vector3.zero, null, typeof(BoxCollider), typeof(ColliderCallbacks));
        var relay = wall.GetComponent<ColliderCallbacks>();
        var seen = new List<string>();
        relay.OnCollisionEnterEvt += (m, c) => seen.Add("enter " + c.collider.name);
        relay.OnCollisionStayEvt += (m, c) => seen.Add("stay " + c.collider.name);
        relay.OnCollisionExitEvt += (m, c) => seen.Add("exit " + c.collider.name);

        // A car going through the wall at a unit a step: in it on two steps, out on the third.
        Car(new Vector3(0f, 0f, 2.2f), new Vector3(0f, 0f, -50f), CarLayer);
        EngineHost.RunFrames(5);

        // The exact list checks both the order of the events and that each kind is reported only
        // once for this pass.
        Assert.Equal(new[] { "enter Car", "stay Car", "exit Car" }, seen);
    }

    [Fact]
    public void OnCollideBreakFreesThePieceOnTheFirstHitAndLetsItFall()
    {
        var fence = Obj("Fence", Vector3.zero);
        var piece = Obj("Plank", new Vector3(0f, 1f, 0f), fence.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(OnCollideBreak));
        // Kinematic, so the plank holds its place until the component frees it. The next assertion
        // shows it has not sunk after a frame.
        piece.GetComponent<Rigidbody>().isKinematic = true;
        EngineHost.RunFrames(1);
        Assert.Equal(1f, piece.transform.position.y, 3);

        // The car is placed already overlapping the plank, half a unit off its centre along z, so
        // contact happens without any motion.
        Car(new Vector3(0f, 1f, 0.5f), Vector3.zero, CarLayer);
        EngineHost.RunFrames(30);

        // Freed means all three things at once: unparented from the fence, no longer kinematic,
        // and fallen below 0.5 under gravity within 30 frames.
        Assert.Null(piece.transform.parent);
        Assert.False(piece.GetComponent<Rigidbody>().isKinematic);
        Assert.True(piece.transform.position.y < 0.5f);
    }

    int detachedCount;

    // A board of a wall, still held by it.
    OnCollideDetach Board()
    {
        var wall = Obj("Wall", Vector3.zero);
        var board = EngineHost.Build(() =>
        {
            var go = Obj("Board", new Vector3(0f, 1f, 0f), wall.transform, typeof(BoxCollider), typeof(Rigidbody));
            var body = go.GetComponent<Rigidbody>();
            body.isKinematic = true;
            // Gravity is off here, so the later check that useGravity is true shows that detaching
            // turns it on.
            body.useGravity = false;
            return go.AddComponent<OnCollideDetach>();
        });
        // Subscribed before any car arrives, so every detach is counted in detachedCount.
        board.OnDettach += d => detachedCount++;
        EngineHost.RunFrames(1);
        return board;
    }

    [Fact]
    public void OnCollideDetachBreaksOffAfterEnoughContactTime()
    {
        var board = Board();
        Car(new Vector3(0f, 1f, 0.5f), Vector3.zero, CarLayer);

        // Slow contact adds up 0.02 s a physics step after the first (five steps in six frames); 0.55 s is 28 steps.
        EngineHost.RunFrames(31);
        // After 31 frames the total contact time is still short of the threshold, so the board
        // must still hang from the wall.
        Assert.NotNull(board.transform.parent);
        // Five more frames carry the contact time past 0.55 s.
        EngineHost.RunFrames(5);

        Assert.Null(board.transform.parent);
        Assert.Equal(1, detachedCount);
        var body = board.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        Assert.True(body.useGravity);
    }

    [Fact]
    public void OnCollideDetachBreaksOffAtOnceOnAFastHitAndPushesTheBoardAwayFromTheCar()
    {
        var board = Board();
        // 10 m/s relative: 100 > 40 squared. The car meets the board on one step and breaks it off on the next.
        Car(new Vector3(0f, 1f, 1.1f), new Vector3(0f, 0f, -10f), CarLayer);
        EngineHost.RunFrames(1);
        Assert.NotNull(board.transform.parent);
        EngineHost.RunFrames(1);
        Assert.Null(board.transform.parent);
        Assert.Equal(1, detachedCount);
        // One more frame lets the detach impulse show up in the body's velocity.
        EngineHost.RunFrames(1);
        // Impulse 500 × (contact, the car's near face − the car's centre, half a unit behind) on a 1 kg body.
        Assert.Equal(-250f, board.GetComponent<Rigidbody>().velocity.z, 1);
    }

    [Fact]
    public void OnCollideSoundPlaysOnlyForCars()
    {
        var post = EngineHost.Build(() =>
        {
            var go = Obj("Post", Vector3.zero, null, typeof(BoxCollider));
            go.AddComponent<OnCollideSound>().sound = Resources.Load<AudioClip>("Sounds/Crash");
            return go;
        });
        EngineHost.RunFrames(1);
        // The test adds neither an AudioSource nor a ColliderCallbacks, so OnCollideSound must add
        // both and load the clip into the source.
        var source = post.GetComponent<AudioSource>();
        Assert.Equal("Crash", source.clip.name);
        // The clip has no length here: whether it plays is seen at the hit.
        var playing = new List<bool>();
        // Subscribed after OnCollideSound's own handler. Multicast delegates run in subscription
        // order, so isPlaying is read after the component has chosen whether to play.
        post.GetComponent<ColliderCallbacks>().OnCollisionEnterEvt += (m, c) => playing.Add(source.isPlaying);

        // The first car is on layer 0 and the second on CAR. The second is placed on the other
        // side, so its contact is a separate enter. Expected result: silent for the first, playing
        // for the second.
        Car(new Vector3(0f, 0f, 0.5f), Vector3.zero, 0);
        EngineHost.RunFrames(2);
        Car(new Vector3(0f, 0f, -0.5f), Vector3.zero, CarLayer);
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { false, true }, playing);
    }

    [Fact]
    public void SnowManStaysFrozenUntilACarHitsIt()
    {
        var snowMan = Obj("SnowMan", new Vector3(0f, 1f, 0f), null, typeof(BoxCollider), typeof(Rigidbody), typeof(SnowMan));
        EngineHost.RunFrames(10);
        // A car on layer 0 touches the snowman. It must stay in place with every constraint still
        // frozen.
        Car(new Vector3(0f, 1f, 0.5f), Vector3.zero, 0);
        EngineHost.RunFrames(10);
        Assert.Equal(1f, snowMan.transform.position.y, 3);
        Assert.Equal(RigidbodyConstraints.FreezeAll, snowMan.GetComponent<Rigidbody>().constraints);

        // A car on the CAR layer clears the constraints, and the snowman then drops below its
        // starting height.
        Car(new Vector3(0f, 1f, -0.5f), Vector3.zero, CarLayer);
        EngineHost.RunFrames(10);
        Assert.Equal(RigidbodyConstraints.None, snowMan.GetComponent<Rigidbody>().constraints);
        Assert.True(snowMan.transform.position.y < 1f);
    }

    [Fact]
    public void WallsKeepOneRandomObstacleAndTheHitOneBreaksLoose()
    {
        var track = Obj("Track", Vector3.zero);
        var walls = Obj("Walls", Vector3.zero, track.transform);
        var parts = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            var part = Obj("Obstacle" + i, new Vector3(i * 3f, 0f, 0f), walls.transform, typeof(BoxCollider), typeof(Rigidbody));
            part.layer = LayerMask.NameToLayer("OBSTACLE");
            part.GetComponent<Rigidbody>().isKinematic = true;
            parts.Add(part);
        }
        var trigger = Obj("Trigger", Vector3.zero, walls.transform, typeof(BoxCollider));
        trigger.layer = LayerMask.NameToLayer("OBSTACLE");
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        // Of the five children, only the three non-trigger colliders on the OBSTACLE layer count
        // as obstacles. The trigger shares the layer and Deco is on the default layer, so neither
        // counts, giving Obstacles.Count 3.
        Obj("Deco", Vector3.zero, walls.transform, typeof(BoxCollider));
        var mgr = walls.AddComponent<Walls>();
        EngineHost.RunFrames(1);

        Assert.Equal(3, mgr.Obstacles.Count);
        Assert.InRange(mgr.Selected, 0, 2);
        // Selected is a random index from 0 to 2, and only that obstacle stays active.
        for (int i = 0; i < 3; i++) Assert.Equal(i == mgr.Selected, parts[i].activeSelf);

        // Moves the choice to the next index, wrapping around: for example, 2 becomes 0. Selected
        // then reads the new index.
        mgr.ActivateSelected((mgr.Selected + 1) % 3);
        var hit = parts[mgr.Selected];
        for (int i = 0; i < 3; i++) Assert.Equal(parts[i] == hit, parts[i].activeSelf);

        Car(hit.transform.position + new Vector3(0f, 0f, 0.5f), Vector3.zero, CarLayer);
        EngineHost.RunFrames(1);
        Assert.Null(walls.transform.parent);
        // The hit takes the whole Walls object out from under Track. Only the hit obstacle stops
        // being kinematic; the hidden ones stay kinematic.
        foreach (var part in parts) Assert.Equal(part != hit, part.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ParticlesMgrSparksOnCarsButNotOnTheTrack()
    {
        var car = Obj("Car", Vector3.zero, null, typeof(BoxCollider), typeof(Rigidbody), typeof(ColliderCallbacks));
        // Gravity is off so the car body stays put and only the placed contacts touch it.
        car.GetComponent<Rigidbody>().useGravity = false;
        var sparks = Obj("Sparks", Vector3.zero, car.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        var mgr = car.AddComponent<ParticlesMgr>();
        mgr.callbacks = car.GetComponent<ColliderCallbacks>();
        mgr.ps = sparks;
        EngineHost.RunFrames(1);

        // The road's top face is at -0.4, which overlaps the car's unit box. Contact with the WAY
        // layer must not start the sparks.
        var road = Obj("Road", new Vector3(0f, -0.9f, 0f), null, typeof(BoxCollider));
        road.layer = LayerMask.NameToLayer("WAY");
        EngineHost.RunFrames(1);
        Assert.False(sparks.isPlaying);

        Car(new Vector3(0f, 0f, 0.5f), Vector3.zero, CarLayer);
        EngineHost.RunFrames(1);
        // A body on the CAR layer touching the car starts the sparks within a frame.
        Assert.True(sparks.isPlaying);
    }

    [Fact]
    public void RagdollMgrSwitchesBetweenAnimatedOnTheSeatAndLooseUnderPhysics()
    {
        var seat = Obj("Chair", Vector3.zero);
        var driver = EngineHost.Build(() =>
        {
            var go = Obj("Driver", new Vector3(0f, 1f, 0f), seat.transform, typeof(Animator));
            var bones = Obj("Bones", new Vector3(0f, 1f, 0f), go.transform);
            Obj("Hips", new Vector3(0f, 1f, 0f), bones.transform, typeof(Rigidbody), typeof(BoxCollider));
            Obj("Head", new Vector3(0f, 2f, 0f), bones.transform, typeof(SphereCollider));
            var mgr = go.AddComponent<RagdollMgr>();
            mgr.ParentRagdoll = bones.transform;
            return mgr;
        });

        Assert.Equal(seat.transform, driver.transform.parent);
        Assert.True(driver.Body.isKinematic);
        Assert.True(driver.GetComponent<Animator>().enabled);
        // Both colliders under ParentRagdoll are found, including Head, which has no Rigidbody.
        // Hips carries the only Rigidbody, which Body exposes.
        Assert.Equal(2, driver.Colliders.Count);
        // Right after Build the driver is in seated mode: still parented to the chair, kinematic,
        // animated, and with every bone collider off.
        Assert.All(driver.Colliders, c => Assert.False(c.enabled));

        // Activating unparents the driver, stops the Animator and turns the colliders on. Over 30
        // frames the physics-driven hips fall below their start height.
        driver.ActivateRagdoll(true);
        EngineHost.RunFrames(30);
        Assert.Null(driver.transform.parent);
        Assert.False(driver.GetComponent<Animator>().enabled);
        Assert.All(driver.Colliders, c => Assert.True(c.enabled));
        Assert.True(driver.Body.transform.position.y < 1f);

        driver.ActivateRagdoll(false);
        // Deactivating restores the seat parent and kinematic body at once, before any frame runs.
        Assert.Equal(seat.transform, driver.transform.parent);
        Assert.True(driver.Body.isKinematic);
        Assert.False(driver.RagdollActivated);
    }
}
