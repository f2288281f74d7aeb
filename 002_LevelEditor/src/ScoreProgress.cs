/*
 * Drives a score bar with three star markers. Init stores the star thresholds, where the third is
 * the full score, resets the bar and places the stars along it. SetScoreProgress tweens the bar,
 * and SetEarnedStars awards each star once as the score passes its threshold, reporting the new
 * star count through onChangeStarCount. The bar's x scale shrinks as the score grows, being 1
 * minus the score fraction.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreProgress : MonoBehaviour {
	[SerializeField]
	Transform scoreProgress;
	[SerializeField]
	tk2dSprite[] stars;
	[SerializeField]
	GameObject[] starLines;
	[SerializeField]
	ParticleSystem progressEffect;

	public System.Action<int> onChangeStarCount;

	bool[] achievedStars = new bool[3];
	List<int> starScores = new List<int>();

	void Awake()
	{
		progressEffect.gameObject.SetActive(true);
	}

	public void Init(List<int> _starScores)
	{
		starScores = _starScores;

		// The scale is reset before InitStars so the renderer width read there is the full bar
		// width.
		scoreProgress.transform.localScale = new Vector3(1f, 1f, 1f);
		progressEffect.Stop();

		achievedStars = new bool[3];

		InitStars();
	}

	public void Clear()
	{
	}

	void InitStars()
	{
		float progressWidth = scoreProgress.GetComponent<Renderer>().bounds.size.x;
		for (int i = 0; i < starScores.Count; i++) {
			// Stars sit in proportion to the top threshold: width 6 with thresholds 1000, 2000 and
			// 4000 gives x 1.5, 3 and 6.
			float xPos = progressWidth * ((float)starScores[i] / (float)starScores[2]);
			stars[i].transform.localPosition = new Vector3(xPos, 0, 0);
			stars[i].SetSprite("star_ui_d");
			if (i < starLines.Length) {
				starLines[i].SetActive(true);
			}
		}
	}

	public void SetScoreProgress(int currentScore)
	{
		int maxScore = starScores[2];
		// For example, max 4000 and score 1000 give a target scale of 0.75. A score above 4000 is
		// clamped to 0 below.
		float progress = (float)currentScore / (float)maxScore;
		progress = 1f - progress;

		// Ends any tween still running on the bar so the new one starts from its final scale.
		Holoville.HOTween.HOTween.Complete(scoreProgress.transform);

		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
		parms.OnStart(() =>
		{
			// The lambda reads progress after the clamp, so the effect plays unless the bar goes
			// to 0.
			if (progress > 0)
				progressEffect.Play();
		});
		parms.OnUpdate(() =>
		{
			// Turns the current scale back into a score so stars light as the bar passes them;
			// scale 0.5 with max 4000 counts as 2000.
			SetEarnedStars((1f - scoreProgress.transform.localScale.x) * maxScore);
		});
		parms.OnComplete(() =>
		{
			SetEarnedStars(currentScore);

			progressEffect.Stop();
		});
		if (progress <= 0f) progress = 0f;
		Vector3 p = new Vector3(progress, 1f, 1f);
		parms.Prop("localScale", p);
		Holoville.HOTween.HOTween.To(scoreProgress.transform, 0.5f, parms);
	}

	void SetEarnedStars(float score)
	{
		// Thresholds are checked in order and the walk stops at the first one not reached, so they
		// must ascend.
		for (int i = 0; i < starScores.Count; i++) {
			if (score >= starScores[i]) {
				if (achievedStars[i] == false) {
					achievedStars[i] = true;

					BMSoundHelper.Play("star_progress");

					stars[i].GetComponentInChildren<ParticleSystem>().Play();
					stars[i].SetSprite("star_ui");
					if (i < starLines.Length) {
						starLines[i].SetActive(false);
					}

					if (onChangeStarCount != null) {
						onChangeStarCount(i + 1);
					}
				}
			}
			else {
				break;
			}
		}
	}
}
