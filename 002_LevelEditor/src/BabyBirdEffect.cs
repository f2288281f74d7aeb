/*
 * Positions and plays a pooled effect that combines particles and an animation. Init places and
 * scales it for one of four image indices. Play then starts the particles, shows the animator
 * object a tenth of a second later, and after about one second in total runs the caller's callback
 * and hands the object to BMPool.Abandon. OnEnable hides the animator and stops the particles so
 * that a reused instance starts clean.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BabyBirdEffect : BMRecycler
{
    [SerializeField]
    ParticleSystem particle;
    [SerializeField]
    Animator bbAnimator;

    void OnEnable()
    {
        bbAnimator.gameObject.SetActive(false);
        particle.Stop();
    }

    void OnDiable()
    {
        particle.Stop();
        bbAnimator.gameObject.SetActive(false);
    }

    public void Init(int imgIndex)
    {
        // Example: index 96 gives localPosition (1.0, 1.75, -30) and scale 2.5. Index 98 and any
        // unlisted index keep (0, 0, -30) at scale 1.
        var pos = Vector3.back * 30.0f;
        float scale = 1.0f;
        switch(imgIndex)
        {
        case 95:
            pos.x += 1.2f;
            pos.y += 2.35f;
            scale = 3.0f;
            break;
        case 96:
            pos.x += 1.0f;
            pos.y += 1.75f;
            scale = 2.5f;
            break;
        case 97:
            pos.x += 0.7f;
            pos.y += 1.05f;
            scale = 2.0f;
            break;
        case 98:
            break;
        }

        transform.localScale = new Vector3(scale, scale, 1.0f);
        transform.localPosition = pos;
    }

    public void Play(System.Action callback = null)
    {
        // The wrapper runs the caller's callback first and then abandons the object, so the
        // callback still runs on an active object.
        StartCoroutine(
            CoPlay(
                () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }

                    BMPool.Abandon(gameObject);
                }
            )
        );
    }

    IEnumerator CoPlay(System.Action callback = null)
    {
        particle.Play();
        yield return new WaitForSeconds(0.1f);
        bbAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.9f);

        if (callback != null)
        {
            callback();
        }
    }
}
