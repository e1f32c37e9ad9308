/*
 * Advances the particle system by real elapsed time, so it keeps animating when Time.timeScale is
 * slowed or zero.
 */
using UnityEngine;

public class RealtimeParticleSystem : MonoBehaviour
{
    float lastTime;

    ParticleSystem ps;
    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }
    void Start()
    {
        lastTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        float deltaTime = Time.realtimeSinceStartup - lastTime;
        ps.Simulate(deltaTime, true, false);
        lastTime = Time.realtimeSinceStartup;
    }
}
