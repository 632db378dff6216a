using UnityEngine;
using Xunit;

// The car's own driving (CarController on its Rigidbody, four WheelControllers) and its damage (Deformable parts).
public class CarTests : GameTest
{
    // The host's race car driven by hand (Horizontal steers, Vertical gives gas or brake), on a road box whose top is
    // y = 0.
    static CarController ManualCar(bool ground = true)
    {
        if (ground)
        {
            var road = Obj("Road", new Vector3(0f, -0.5f, 0f), null, typeof(BoxCollider));
            road.layer = LayerMask.NameToLayer("WAY");
            road.GetComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);
        }
        return EngineHost.Build(() =>
        {
            var car = RaceScene.Car().GetComponent<AutomaticDriver>();
            car.transform.position = new Vector3(0f, 0.35f, 0f);
            car.controlType = AutomaticDriver.CONTROL_TYPE.NORMAL_CAR;
            car.GetComponentInChildren<IADriver>().enabled = false;
            car.maxspeed = 60f;
            car.maxspeedOnTurbo = 90f;
            return car;
        });
    }

    [Fact]
    public void GasReachesTopSpeedTurboRaisesItAndBrakeStopsThenReverses()
    {
        var car = ManualCar();
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.RunFrames(60);
        // 8 m/s² for one second.
        Assert.Equal(8f * 3.6f, car.speed, 0);
        EngineHost.RunFrames(300);
        Assert.InRange(car.speed, 60f, 61f);
        Assert.True(car.transform.position.z > 50f);
        Assert.Equal(0.35f, car.transform.position.y, 2);
        Assert.Equal(0, car.WheelsOut);

        car.turboBoost = 1f;
        EngineHost.RunFrames(300);
        Assert.InRange(car.speed, 90f, 92f);

        car.turboBoost = 0f;
        EngineHost.SetAxis("Vertical", -1f);
        Assert.True(EngineHost.RunUntil(() => car.GetComponent<Rigidbody>().velocity.z < 0f, 120));
        EngineHost.RunFrames(30);
        Assert.True(car.GetComponent<Rigidbody>().velocity.z < -1f);
    }

    [Fact]
    public void SteeringTurnsTheCarAndTheHandbrakeSlidesTheWheels()
    {
        var car = ManualCar();
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.RunFrames(60);
        EngineHost.SetAxis("Horizontal", 1f);
        EngineHost.RunFrames(30);
        Assert.True(car.transform.forward.x > 0.3f);
        Assert.True(car.transform.position.x > 0f);
        var wheels = car.GetComponentsInChildren<WheelController>();
        Assert.All(wheels, w => Assert.False(w.Sliding));

        EngineHost.SetAxis("Vertical", 0f);
        car.handbrakeInput = 1f;
        EngineHost.RunFrames(3);
        Assert.All(wheels, w => Assert.True(w.Sliding));
    }

    [Fact]
    public void WithoutGroundUnderTheWheelsTheCarFalls()
    {
        var car = ManualCar(ground: false);
        EngineHost.SetAxis("Vertical", 1f);
        EngineHost.RunFrames(30);
        Assert.Equal(4, car.WheelsOut);
        Assert.True(car.transform.position.y < 0f);
        Assert.Equal(0f, car.GetComponent<Rigidbody>().velocity.z, 3);
    }

    int launched, destroyed;

    // A bumper: a box of a car with a mesh of three vertices along x, and a car hitting it from the front.
    Deformable Bumper()
    {
        var car = Obj("Car", Vector3.zero);
        var part = EngineHost.Build(() =>
        {
            var go = Obj("Parachoques", Vector3.zero, car.transform, typeof(BoxCollider), typeof(MeshFilter));
            go.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-1f, 0f, 0.5f), new Vector3(0f, 0f, 0.5f), new Vector3(1f, 0f, 0.5f) } };
            return go.AddComponent<Deformable>();
        });
        part.OnLaunch += d => launched++;
        part.OnDestroyed += d => destroyed++;
        EngineHost.RunFrames(1);
        return part;
    }

    // A car coming from the front; after a step, its near face is 0.1 behind the bumper's front.
    void Hit(Deformable part, float speed)
    {
        var other = Car(new Vector3(0f, 0f, 0.9f + speed * Time.fixedDeltaTime), new Vector3(0f, 0f, -speed), LayerMask.NameToLayer("CAR"));
        EngineHost.RunFrames(2);
        Object.Destroy(other.gameObject);
        EngineHost.RunFrames(1);
    }

    [Fact]
    public void DeformableIgnoresSlowHitsDentsOnHarderOnesAndLaunchesWhenDestroyed()
    {
        var part = Bumper();
        Hit(part, 1.5f);
        Assert.Equal(0f, part.Damage);
        Assert.Equal(0.5f, part.filter.mesh.vertices[1].z);

        Hit(part, 20f);
        Assert.Equal(0.5f, part.Damage, 3);
        var v = part.filter.mesh.vertices;
        // Pushed in by MaxDent × strength, less with the distance to the contact point; the far vertices stay out of the radius.
        Assert.Equal(0.5f - 0.125f * 0.8f, v[1].z, 3);
        Assert.Equal(0.5f, v[0].z);
        Assert.Equal(0, destroyed);

        Hit(part, 30f);
        Assert.Equal(1f, part.Damage);
        Assert.Equal(1, destroyed);
        Assert.Equal(1, launched);
        Assert.Null(part.transform.parent);
        Assert.False(part.IsLinked());
        Assert.False(part.body.isKinematic);

        Hit(part, 30f);
        Assert.Equal(1, destroyed);
    }

    [Fact]
    public void ADisabledOrFixedPartTakesNoDamage()
    {
        var part = Bumper();
        part.enabled = false;
        Hit(part, 40f);
        Assert.Equal(0f, part.Damage);

        part.enabled = true;
        part.Detachable = false;
        Hit(part, 40f);
        Assert.Equal(1, destroyed);
        Assert.Equal(0, launched);
        Assert.NotNull(part.transform.parent);
    }

    [Fact]
    public void PidAddsIntegralAndDerivativeOfTheHeadingError()
    {
        var pid = new NEWPID { Kp = 2f, Ki = 60f, Kd = 1f / 60f };
        EngineHost.RunFrames(1);
        // 2·10 + 60·(10/60) + no derivative on the first step.
        Assert.Equal(30f, pid.GetFactorFromPIDController(10f), 3);
        // 2·20 + 60·(30/60) + (20 − 10)/(1/60)/60.
        Assert.Equal(80f, pid.GetFactorFromPIDController(20f), 3);
    }
}
