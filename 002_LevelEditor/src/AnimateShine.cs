/*
 * While the object is enabled, it turns around Z forever at linear speed, by a relative 90 degrees
 * every 4.5 seconds, waiting for each tween to finish before the next starts; disabling the object
 * stops the loop.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PriveLio.Diagnostics;

public class AnimateShine : MonoBehaviour {

	void OnEnable() {
		StartCoroutine ("CoAnimateShine");
	}

	void OnDisable() {
		StopCoroutine ("CoAnimateShine");
	}

	IEnumerator CoAnimateShine() {
		float animateSec = 4.5f;

		while (true) {
			if (!gameObject.activeSelf) {
				break;
			}
			TweenParms parm = new TweenParms ().Prop ("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion (new Vector3 (0f, 0f, 90f), EaseType.Linear, true).Beyond360 ());
			yield return StartCoroutine (HOTween.To (transform, animateSec, parm).WaitForCompletion ());
		}
	}
}
