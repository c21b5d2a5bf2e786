/*
 * Plays a one-shot start effect. On Awake the object hides itself. PlayEffect, run as a coroutine,
 * shows the center heart for 0.4 s, then plays a sound, fires the custom particle and replays
 * every child particle system without looping.
 */
using System.Collections;

using UnityEngine;

using ZenleTia.Extensions;

public class StageReadyUseHeart : MonoBehaviour
{
  public ZentazoCustomizedParticle zentazoParticle;
  public GameObject centerHeartObject;

  private ParticleSystem[] particleSystems;

  void Awake()
  {
    // Includes inactive children, so systems disabled in the prefab are still found and replayed.
    particleSystems = GetComponentsInChildren<ParticleSystem>(true);
    centerHeartObject.SetActive(false);

    gameObject.SetActive(false);
  }

  public IEnumerator PlayEffect()
  {
    gameObject.SetActive(true);
    centerHeartObject.SetActive(true);
    centerHeartObject.ResetPlayTweeners(true);

    yield return new WaitForSeconds(0.4f);

    AlwaysOnMonoBehaviour<SoundManager>.instance.PlaySound("game_start", false);
    centerHeartObject.SetActive(false);
    zentazoParticle.Fire(1, 0.3f);

    foreach (var particle in particleSystems)
    {
      particle.loop = false;
      particle.gameObject.SetActive(true);
      particle.Play();
    }

    yield return new WaitForSeconds(1.5f);
  }

  public void OnArriveHeart()
  {
  }
}
