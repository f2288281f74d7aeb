/*
 * Plays a banner for each achieved quest, using the subscription made in Awake. A banner is taken
 * from BMPool under the root, initialized, slid down, held and faded, then handed back to the
 * pool. currentZ gives banners that overlap in time different depths.
 */
using System.Collections;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;

public class QuestBannerHandler : MonoBehaviour {
	[SerializeField]
	Transform questBannerRoot;

	float currentZ = 0f;

	const float BANNER_HEIGHT = 1.85f;

	void Awake()
	{
		QuestManager.OnAchievedQuest += OnAchievedQuest;
	}

	public void DoDataExchange()
	{
	}

	IEnumerator OnAchievedQuest(Quest quest)
	{
		Debugger.Assert(quest != null, "QuestBannerHandler.OnAchievedQuest - quest is null");

		GameObject newBanner = BMPool.GetItem("QuestBanner", questBannerRoot);
		QuestBanner banner = newBanner.GetComponent<QuestBanner>();
		banner.transform.localPosition = new Vector3(0f, 0f, currentZ);
		banner.Init(quest);
		// Each banner still showing holds one z step. With two overlapping, the first sits at 0
		// and the second at -1, and currentZ returns to 0 once both finish.
		currentZ--;

		// The banner goes back to the pool only after the whole sequence, fades included, has
		// completed.
		yield return StartCoroutine(AnimateBanner(banner).WaitForCompletion());

		BMPool.Abandon(banner.gameObject);
		currentZ++;
	}

	Sequence AnimateBanner(QuestBanner banner)
	{
		Sequence seq = new Sequence();

		TweenParms parms = new TweenParms().Prop("localPosition", Vector3.down * 3.33f);
		seq.AppendCallback(() =>
		{
			banner.PlayBannerEffect();
		});
		seq.Append(HOTween.To(banner.transform, AnimationTime.QUEST_DOWN_TIME, parms));
		seq.AppendInterval(AnimationTime.QUEST_WAIT_TIME);
		seq.AppendCallback(() =>
		{
			banner.StopBannerEffect();
		});

		// Fades are inserted at the moment the wait ends, so all children fade together after the
		// slide and the hold. Children with no colored object get no fade.
		float fadeTime = AnimationTime.QUEST_DOWN_TIME + AnimationTime.QUEST_WAIT_TIME;
		foreach (Transform t in banner.transform.GetComponentsInChildren<Transform>()) {
			Tweener tweener = banner.FadeOutChild(t.gameObject, AnimationTime.QUEST_FADE_OUT, 0f);

			if (tweener == null) {
				continue;
			}

			seq.Insert(fadeTime, tweener);
		}

		seq.Play();

		return seq;
	}
}
