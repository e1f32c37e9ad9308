// Plays the Unity engine's part: builds the scene's objects in code, then runs the frames that
// each line of standard input asks for, with the on-screen buttons held that the line names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

var objects = new List<GameObject>();
GameObject New()
{
    var gameObject = new GameObject();
    objects.Add(gameObject);
    return gameObject;
}
void SendAll(string message)
{
    foreach (var gameObject in objects)
        gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
}

Screen.width = 1920;
Screen.height = 1080;
var car = New();
var body = car.AddComponent<Rigidbody>();
car.AddComponent<CarScript>();
var player = car.AddComponent<PlayerControl>();
Transform leftGroup = New().transform, gasGroup = New().transform;
var buttons = new[] { "Left", "Right", "Gas", "Brake" }.ToDictionary(name => name, name =>
{
    var button = New();
    button.AddComponent<Renderer>();
    button.transform.parent = name == "Left" || name == "Right" ? leftGroup : gasGroup;
    return button.transform;
});
(player.leftButton, player.rightButton, player.gasButton, player.brakeButton) = (buttons["Left"], buttons["Right"], buttons["Gas"], buttons["Brake"]);
var camera = New();
player.mainCam = camera.AddComponent<Camera>();
camera.AddComponent<SmoothFollow>().target = car.transform;
var text = New();
var textRenderer = text.AddComponent<Renderer>();
text.AddComponent<SetTextColor>();
var particles = New();
particles.AddComponent<ParticleSystem>();
particles.AddComponent<RealtimeParticleSystem>();

SendAll("Awake");
SendAll("Start");
Console.WriteLine($"left group at {leftGroup.position}, gas group at {gasGroup.position}, text {textRenderer.material.color}");

// Each line: the actions to hold (Left, Right, Gas, Brake, Tab) and how many frames, 1 if none.
var clock = Stopwatch.StartNew();
Time.deltaTime = 1 / 60f;
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var actions = words.Where(word => !word.All(char.IsDigit)).ToArray();
    int frames = words.Where(word => word.All(char.IsDigit)).Select(int.Parse).DefaultIfEmpty(1).Last();
    for (int frame = 0; frame < frames; frame++)
    {
        Time.time += Time.deltaTime;
        Time.realtimeSinceStartup = (float)clock.Elapsed.TotalSeconds;
        SendAll("FixedUpdate");
        foreach (var action in actions)
            car.SendMessage("ExternalControl", action);
        // A key is down only in the first frame that it is held.
        Input.keysDown.Clear();
        if (frame == 0 && actions.Contains("Tab"))
            Input.keysDown.Add(KeyCode.Tab);
        SendAll("Update");
        SendAll("LateUpdate");
    }
    var lit = buttons.Where(button => button.Value.renderer.material.mainTextureOffset.x < 0.5f).Select(button => button.Key);
    Console.WriteLine($"car at {car.transform.position}, speed {Vector3.Dot(body.velocity, car.transform.forward):F1}, heading {car.transform.eulerAngles.y:F0}; camera at {camera.transform.position}; lit: {string.Join(" ", lit)}");
}
