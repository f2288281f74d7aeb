/*
 * Checks every frame and hands its object to BMPool.Abandon once its particle system has no live
 * particles left.
 */
using UnityEngine;

public class BlockMatch : BMRecycler
{
    [SerializeField]
    ParticleSystem particle;

    void Start()
    {

    }

    void Update()
    {
        if (particle != null)
        {
            if (particle.IsAlive() == false)
            {
                BMPool.Abandon(gameObject);
            }
        }
    }
}
