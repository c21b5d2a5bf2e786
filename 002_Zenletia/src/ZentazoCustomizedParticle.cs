/*
 * Emits rings of particles spread evenly around a circle, each moving outward from the center.
 * Fire arms repeated bursts, which Update emits every delay seconds: a positive count stops after
 * that many, and a negative count never stops. OnEnable can start firing and can add three
 * prespawned rings with shrinking speed and life.
 */
using UnityEngine;

public class ZentazoCustomizedParticle : MonoBehaviour
{
    public bool random;
    public bool playOnAwake;
    public bool prespawn;

    public float delay = 1;

    public int amountFrom = 10;
    public int amountTo = 10;

    /// <summary>
    /// -1 means firing never stops once started.
    /// </summary>
    private int count = -1;

    private ParticleSystem particle;

    private bool isFiring;
    private float emitTime;

    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        if (playOnAwake)
        {
            Fire(count, delay);
        }
        if (prespawn)
        {
            Emit(0.1f, 1.0f, 0.6f);
            Emit(0.2f, 0.5f, 0.55f);
            Emit(0.3f, 0.33f, 0.5f);
        }
    }

    void Emit(float startPositionMul = 0.01f, float baseSpeed = -1.0f, float life = 1.0f)
    {
        Vector3 pos;

        int degree = random ? Random.Range(0, 360) : 0;
        float amount = Random.Range((float)amountFrom, (float)amountTo);

        // A negative baseSpeed means the particle system's startSpeed is used.
        if ( baseSpeed < 0.0f )
            baseSpeed = particle.startSpeed;

        // The step is 360 / amount. With amount 10, the step is 36°, giving 10 particles. With
        // amount 7.5, the step is 48°, giving angles 0 to 336 and 8 particles.
        for (float d = 0; d < 360; d += 360 / amount)
        {
            float angle = d + degree;
            pos = new Vector3(startPositionMul * Mathf.Cos(angle * Mathf.Deg2Rad), startPositionMul * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
            // Velocity is the offset times baseSpeed, so each particle moves radially and life
            // scales startLifetime.
            particle.Emit(pos, pos * baseSpeed, particle.startSize, particle.startLifetime * life, Color.white);
        }
    }

    void Update()
    {
        if (isFiring && particle != null)
        {
            if (Time.time >= emitTime)
            {
                Emit();
                emitTime = Time.time + delay;
                // Only a positive count is decremented, and reaching 0 stops firing.
                if (count > 0)
                {
                    if (--count == 0)
                        isFiring = false;
                }
            }
        }
    }

    public void Fire(int fireCount = -1, float fireDelay = 1.0f)
    {
        count = fireCount;
        delay = fireDelay;

        emitTime = Time.time;

        // Fire(0) stores the values but does not start firing. The first burst happens on the next
        // Update.
        if (count != 0)
            isFiring = true;
    }
}
