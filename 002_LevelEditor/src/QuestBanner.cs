/*
 * Shows the banner for an achieved quest. Init writes the title and restores every child's color,
 * and the shine particles are started and cleared around the slide-in. FadeOutChild builds the
 * per-child fade that the handler schedules. Because the fades drive alpha to the target, usually
 * 0, Init must run before each showing to bring the alphas back.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Diagnostics;

public class QuestBanner : BMRecycler {
	[SerializeField]
	tk2dBaseSprite iconBG;
	[SerializeField]
	tk2dTextMesh unlocked;
	[SerializeField]
	tk2dTextMesh questTitle;
	[SerializeField]
	ParticleSystem shine;

	Color32 iconBGColor = new Color32(119, 77, 18, 38);

	public void Init(Quest quest)
	{
		Debugger.Assert(quest != null, "QuestBanner.Init - quest is null");

		// Line breaks in the title become spaces so it shows on one line.
		questTitle.text = quest.Title.Replace("\n", " ");

		ResetColorObjects();
	}

	public void PlayBannerEffect()
	{
		StartShineEffect();
	}

	public void StopBannerEffect()
	{
		StopShineEffect();
	}

	void StartShineEffect()
	{
		foreach (ParticleSystem ps in shine.transform.GetComponentsInChildren<ParticleSystem>()) {
			if (ps == null) {
				continue;
			}

			ps.Play();
		}
	}

	void StopShineEffect()
	{
		foreach (ParticleSystem ps in shine.transform.GetComponentsInChildren<ParticleSystem>()) {
			if (ps == null) {
				continue;
			}

			ps.Clear();
		}
	}

	void ResetColorObjects()
	{
		// GetComponentsInChildren includes the banner's own transform, so the root is reset too.
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) {
			object colored = CommonFunc.FindColoredObject(t.gameObject);
			if (colored != null) {
				Color color = colored.GetPropValue<Color>("color");
				if (t.gameObject == unlocked.gameObject) {
					color.a = 88f / 100f;
				}
				else {
					color.a = 1f;
				}

				colored.SetPropValue("color", color);
			}
		}

		// This runs after the loop so the icon background ends at its fixed translucent color,
		// even if the loop set its alpha to 1.
		iconBG.color = iconBGColor;
	}

	public Tweener FadeOutChild(GameObject go, float duration, float toAlpha = 0f)
	{
		Debugger.Assert(go != null);

		object colored = CommonFunc.FindColoredObject(go);
		if (colored != null) {
			// Finishing any running tween on the same target first makes the color read next its
			// end value, so the new fade starts from there.
			HOTween.Complete(colored);

			Color color = colored.GetPropValue<Color>("color");
			colored.SetPropValue("color", color);

			color.a = toAlpha;
			TweenParms parms = new TweenParms().Prop("color", color);

			return HOTween.To(colored, duration, parms);
		}

		// Null means the object has no colored component, and callers skip it.
		return null;
	}
}
