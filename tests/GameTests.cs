/*
 * Builds a car with a Rigidbody, CarScript and PlayerControl, plus four button objects in two
 * parent groups, and drives them with messages as Program does. The constructor resets the
 * engine's static state and then sends Start, whose placement of the button groups one test
 * checks. Frames repeats the host's order for each frame: FixedUpdate moves the body,
 * ExternalControl sets the held inputs, then Update and LateUpdate act on them.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The scripts share the engine's static state (Time, Screen, Input, GameLoop.gameOver).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the scripts as the engine does, through SendMessage.</summary>
public class GameTests
{
    readonly GameObject car = new GameObject();
    readonly Rigidbody body;
    readonly CarScript carScript;
    readonly PlayerControl player;

    public GameTests()
    {
        // Static fields outlive each test instance, so a flag or key left by an earlier test would
        // leak into this one.
        GameLoop.gameOver = false;
        Input.keysDown.Clear();
        Time.deltaTime = 1 / 60f;
        Screen.width = 1920;
        Screen.height = 1080;
        body = car.AddComponent<Rigidbody>();
        carScript = car.AddComponent<CarScript>();
        player = car.AddComponent<PlayerControl>();
        Transform leftGroup = new GameObject().transform, gasGroup = new GameObject().transform;
        player.leftButton = Button(leftGroup);
        player.rightButton = Button(leftGroup);
        player.gasButton = Button(gasGroup);
        player.brakeButton = Button(gasGroup);
        Send(car, "Start");
    }

    static Transform Button(Transform group)
    {
        var button = new GameObject();
        button.AddComponent<Renderer>();
        button.transform.parent = group;
        return button.transform;
    }

    static void Send(GameObject gameObject, string message) =>
        gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);

    static Vector2 Offset(Transform button) => button.renderer.material.mainTextureOffset;

    /// <summary>
    /// Unlike Program, this never clears Input.keysDown, so a key that a test adds stays down for
    /// every later frame.
    /// </summary>
    void Frames(int count, params string[] actions)
    {
        for (int i = 0; i < count; i++)
        {
            Send(car, "FixedUpdate");
            foreach (var action in actions)
                car.SendMessage("ExternalControl", action);
            Send(car, "Update");
            Send(car, "LateUpdate");
        }
    }

    [Fact]
    public void ButtonsDriveTheCarForTheFrameTheyAreSentIn()
    {
        car.SendMessage("ExternalControl", "Gas");
        car.SendMessage("ExternalControl", "Left");
        Assert.Equal((1f, -1f), (carScript.throttle, carScript.horizontal));
        Send(car, "Update");
        Send(car, "LateUpdate");
        Assert.Equal((0f, 0f), (carScript.throttle, carScript.horizontal));
        Assert.Equal(new Vector2(0.25f, 0), Offset(player.gasButton));
        Assert.Equal(new Vector2(0, 0.5f), Offset(player.leftButton));

        // One second of gas and left: a quarter turn left, speeding up along the heading.
        Frames(59, "Gas", "Left");
        // Sixty frames in all, counting the one above: each turns 90 × 1/60 = 1.5 degrees to the
        // left, so -90 wraps to 270.
        Assert.Equal(270, car.transform.eulerAngles.y, 2);
        // Throttle adds 10/60 per frame, 10 in a second, but each frame projects the old velocity
        // onto the newly turned heading, so the speed along -x ends a little under 10.
        Assert.Equal(-9.9f, body.velocity.x, 1);
        Assert.True(car.transform.position.x < -1 && car.transform.position.z > 1);
        Frames(1);
        Assert.Equal(new Vector2(0.75f, 0), Offset(player.gasButton));
        Assert.Equal(-9.9f, body.velocity.x, 1);
    }

    [Fact]
    public void BrakeSlowsThenReversesAndGasSwitchesBack()
    {
        body.velocity = new Vector3(0, 0, 5);
        Frames(1, "Brake");
        // Brake lerps 5 toward 0 by 3 × 1/60 = 0.05, which gives 4.75; the next frame without
        // Brake keeps that speed.
        Assert.Equal(4.75f, body.velocity.z, 3);
        Frames(1);
        Assert.Equal(4.75f, body.velocity.z, 3);

        // Below speed 2 the first frame only switches to reverse.
        body.velocity = new Vector3(0, 0, 1.9f);
        Frames(1, "Brake");
        Assert.Equal(1.9f, body.velocity.z, 3);
        Frames(60, "Brake");
        // In reverse, Brake acts as full reverse throttle: 1.9 − 60 × 1/6 = −8.1.
        Assert.Equal(-8.1f, body.velocity.z, 3);

        Frames(1, "Gas");
        // Gas while reversing brakes instead, by the same 0.05 per frame.
        Assert.Equal(-8.1f * 0.95f, body.velocity.z, 3);
        body.velocity = new Vector3(0, 0, -1.9f);
        Frames(1, "Gas");
        Assert.Equal(-1.9f, body.velocity.z, 3);
        Frames(1, "Gas");
        // After the switch to forward, one frame of Gas adds 10 × 1/60.
        Assert.Equal(-1.9f + 1 / 6f, body.velocity.z, 3);
    }

    [Fact]
    public void StartMovesTheButtonGroupsApartOnAWideScreen()
    {
        Assert.Equal(-2.222f, player.leftButton.parent.position.x, 3);
        Assert.Equal(2.222f, player.gasButton.parent.position.x, 3);
    }

    [Fact]
    public void TabWritesTheRouteAndStartsANewOne()
    {
        try
        {
            car.transform.position = new Vector3(12.34567f, 0, -1.23456f);
            Frames(1);
            car.transform.position = new Vector3(20, 0, 0);
            Frames(1);
            car.transform.position = new Vector3(30, 0, 0);
            Frames(1);
            Time.time = 7.5f;
            Input.keysDown.Add(KeyCode.Tab);
            Frames(1);
            // Tab is still in keysDown, so this frame writes a second file, whose route begins at
            // the car's current point.
            Time.time = 8;
            Frames(1);
            // Coordinates are cut, not rounded, to three decimals (12.34567 gives 12.345), and
            // each file takes its name from Time.time in the frame that sees Tab.
            Assert.Equal("12.345,-1.234\r\n30,0\r\n", File.ReadAllText(@"C:\Level7.5.txt"));
            Assert.Equal("30,0\r\n", File.ReadAllText(@"C:\Level8.txt"));
        }
        finally
        {
            File.Delete(@"C:\Level7.5.txt");
            File.Delete(@"C:\Level8.txt");
        }
    }

    [Fact]
    public void AfterGameOverTheButtonsAreIgnoredAndTheCarBrakes()
    {
        GameLoop.gameOver = true;
        body.velocity = new Vector3(0, 0, 10);
        car.SendMessage("ExternalControl", "Gas");
        Assert.Equal(0, carScript.throttle);
        Frames(30, "Gas");
        // Gas is ignored, and the speed shrinks by the factor 0.95 on 29 of the 30 frames.
        Assert.Equal(10 * System.MathF.Pow(0.95f, 29), body.velocity.z, 3);
        Assert.Equal(new Vector2(0, 0), Offset(player.brakeButton));
    }

    [Fact]
    public void CameraStandsBehindTheTargetLookingAtIt()
    {
        var camera = new GameObject();
        var follow = camera.AddComponent<SmoothFollow>();
        camera.transform.position = new Vector3(1, 2, 3);
        Send(camera, "LateUpdate");
        // With no target, LateUpdate leaves the camera where it stands.
        Assert.Equal(new Vector3(1, 2, 3), camera.transform.position);

        follow.target = car.transform;
        car.transform.position = new Vector3(1, 0, 2);
        car.transform.eulerAngles = new Vector3(0, 90, 0);
        Time.deltaTime = 1;
        Send(camera, "LateUpdate");
        var position = camera.transform.position;
        // Heading 90 faces +x, so the camera ends 10 units behind the car at x = 1 − 10 = −9, 5
        // units up and at the same z; with deltaTime 1 the exact position is reached in a single
        // call.
        Assert.Equal((-9f, 5f, 2f), (System.MathF.Round(position.x, 3), position.y, System.MathF.Round(position.z, 3)));
        Assert.Equal(90, camera.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void SetTextColorTintsItsMaterial()
    {
        var text = new GameObject();
        var renderer = text.AddComponent<Renderer>();
        text.AddComponent<SetTextColor>().color = new Color(1, 0, 0);
        Send(text, "Start");
        Assert.Equal(new Color(1, 0, 0), renderer.material.color);
    }

    [Fact]
    public void ParticlesRunOnRealTime()
    {
        var particles = new GameObject();
        var system = particles.AddComponent<ParticleSystem>();
        particles.AddComponent<RealtimeParticleSystem>();
        Send(particles, "Awake");
        Time.realtimeSinceStartup = 10;
        Send(particles, "Start");
        Time.realtimeSinceStartup = 10.5f;
        Time.deltaTime = 0;
        Send(particles, "Update");
        Time.realtimeSinceStartup = 11;
        Send(particles, "Update");
        // With deltaTime 0 the particle time can only come from real time: 0.5 + 0.5 = 1 after
        // Start at 10.
        Assert.Equal(1, system.time, 3);
    }

    [Fact]
    public void ZipperGivesBackTheText()
    {
        var text = "Zeile eins\r\nÄpfel, Öl und Straße\n日本語 ✓";
        // The round trip covers multi-byte characters and both line endings; an empty input unzips
        // to an empty string.
        Assert.Equal(text, Zipper.UnzipString(Zipper.ZipString(text)));
        Assert.Equal("", Zipper.UnzipString(""));
    }
}
