/*
 * Runs a combo timer and its UI. While enabled, Update ticks every 0.1 s, lowering the combo time
 * and comparing it with the current level's threshold in comboTimes. Reaching the threshold raises
 * the multiplier, up to a maximum of 10, and refills the time to the new level's threshold.
 * Running out drops the multiplier back to 1. Callers feed time in through IncreaseComboTime and
 * switch ticking with StartTimer, PauseTimer, ResumeTimer and StopTimer. Each tick redraws the
 * fill, the marker rotation, the counter sprites and the effects from the same state.
 */
using PriveLio;

using Holoville.HOTween;


using UnityEngine.UI;
using UnityEngine;

public class ComboTimer : MonoBehaviour
{
	[SerializeField] Image progress;
	[SerializeField] Transform counterRoot;
	[SerializeField] tk2dBaseSprite comboCounter;
	[SerializeField] tk2dBaseSprite comboBG;
	[SerializeField] GameObject markerPivot;
	[SerializeField] ParticleSystem combo10Effect;
	[SerializeField] Animator circularEffect;

	// Combo 배수.
	int comboMultiplier = 1;
	// Combo 초기 시간.
	float[] comboTimes = new float[]{30, 7, 6.5f, 6, 5.5f, 5, 4.5f, 4, 3.5f, 3};
	// 획득한 Combo 시간에대한 추가 시간 계수.
	float[] increaseAmounts = new float[]{0.375f, 0.375f, 0.375f, 0.375f, 0.375f, 0.375f, 0.375f, 0.375f, 0.375f, 0.375f};

    // 타이머주기
    const float BUILD_UP_FREQUENCY = 0.1f;
    // 현재 Combo 시간.
    float comboTime;
    // 스택확인 타이머
    float elapsed;

    /// <summary>
    /// Gates only the ticking in Update. The multiplier and the time survive Pause and Stop.
    /// </summary>
    bool isEnabled = false;

	public int ComboMultiplier { get { return comboMultiplier; } }

	void Awake()
	{
		// Leaves the timer disabled and the UI at level 1. Nothing counts until StartTimer is
		// called.
		ResetTimer();
	}

	public void StartTimer()
	{
		isEnabled = true;
		comboMultiplier = 1;
		// With time at 0, the first tick keeps level 1 unless IncreaseComboTime adds time before
		// it.
		comboTime = 0.0f;
	}

	public void ResetTimer()
	{
		isEnabled = false;
		comboMultiplier = 1;
		comboTime = 0.0f;

		// 타이머 UI 초기화.
		progress.fillAmount = 0.0f;

		comboCounter.SetSprite("combo_" + comboMultiplier);
		comboBG.SetSprite("combo_circle_" + comboMultiplier);

		markerPivot.SetActive(false);
		circularEffect.gameObject.SetActive(false);
	}

	public void StopTimer()
	{
		isEnabled = false;

		ActivateCircularEffect(false);
		ActivateCombo10Effect(false);
	}

	/// <summary>
	/// Does the same as StopTimer: the multiplier and the time are kept, so ResumeTimer continues
	/// from where the timer stopped.
	/// </summary>
	public void PauseTimer()
	{
		isEnabled = false;

		ActivateCircularEffect(false);
		ActivateCombo10Effect(false);
	}

	public void ResumeTimer()
	{
		isEnabled = true;

		ActivateCircularEffect(true);
	}

	// 현재 콤보 배수의 타이머 시간에 비례하는 시간을 추가한다.
	public void IncreaseComboTime()
	{
		// The multiplier always stays within 1..10, so both indices are valid. Example: level 1
		// adds 30 × 0.375 = 11.25 s and level 2 adds 7 × 0.375 = 2.625 s.
		comboTime += comboTimes[comboMultiplier - 1] * increaseAmounts[comboMultiplier - 1];
	}

	// Update is called once per frame
	void Update()
	{
        // Elapsed time builds up even while disabled, so the first tick after enabling can fire on
        // the very next frame.
        elapsed += Time.deltaTime;

        // A tick fires at most once per frame and always subtracts a fixed 0.1, while any time
        // above 0.1 is dropped when elapsed resets.
        if (isEnabled && elapsed > BUILD_UP_FREQUENCY)
		{
			// 현재 시간이 0이면 배수를 초기화 한다. - 순서 조심.
			if (comboTime <= 0.0f)
			{
				// Checked before the subtraction below, so a time that just went negative is
				// clamped to 0 and the UI shows empty.
				comboMultiplier = 1;
                comboTime = 0.0f;
			}
			// 현재 시간이 최대치를 넘어섰다면 고정시킴.
			else if (comboTime >= comboTimes[comboMultiplier - 1])
			{
				// Max 콤보가 아닌경우.
				if (comboMultiplier < 10)
				{
					// Example: three increases at level 1 give 33.75 ≥ 30, so level 2 starts with
					// a full 7 s. From 6.9 s, one more increase of 2.625 reaches level 3 at 6.5 s.
					comboMultiplier++;

					// 콤보를 키우는 연출.
					PlayIncreaseComboAnimation();
				}

				// Max 콤보인 경우와 Lv1~9까지 처리.
				comboTime = comboTimes[comboMultiplier - 1];
			}

			// 타이머 UI 업데이트
			UpdateUI();

			// 현재 배수의 시간을 줄인다.
			comboTime -= BUILD_UP_FREQUENCY;

            elapsed = 0.0f;
		}
	}

	/// <summary>
	/// Completes leftover tweens on the counter first, then pops its scale to 1.2 over 0.105 s and
	/// back to 1 over 0.045 s. OnComplete forces a scale of exactly 1.
	/// </summary>
	void PlayIncreaseComboAnimation()
	{
		// 이동중 남아있던 트윈을 모두 멈추고 크기를 정상으로 맞춘다.
		Sequence sequence = new Sequence(new SequenceParms()
			.OnComplete(() =>
			{
                counterRoot.transform.localScale = Vector3.one;
            })
		);

        HOTween.Complete(counterRoot);

		float maxScale = 1.2f;
		Vector3 scaleUp = new Vector3(maxScale, maxScale, 1.0f);

        float duration = 0.15f;
		sequence.Append(
            HOTween.To(counterRoot, duration * 0.7f,
				new TweenParms().Prop("localScale", scaleUp)
					.Ease(EaseType.EaseOutQuad)
			)
		);
        sequence.Append(
			HOTween.To(counterRoot, duration * 0.3f,
				new TweenParms().Prop("localScale", Vector3.one)
					.Ease(EaseType.EaseInQuad)
			)
        );

		sequence.Play();
    }

    void UpdateUI()
	{
        //메인 기어.
        float amount = 0.0f;
        if (comboTime == 0.0f)
        {
            amount = 0.0f;
        }
        else
        {
            // Example: 3.5 s left at level 2 gives 3.5 / 7 = 0.5, which means a half fill and the
            // marker rotated by -180 degrees. Values above the threshold clamp to a full ring.
            amount = comboTime / comboTimes[comboMultiplier - 1];
            if(amount >= 1.0f)
            {
                amount = 1.0f;
            }
        }

        if (amount == 0.0f)
		{
			markerPivot.SetActive(false);
		}
		else
		{
			markerPivot.SetActive(true);
			markerPivot.transform.localRotation = Quaternion.Euler(0, 0, -(360.0f * amount));
		}

		//NBL035 : Combo Timer Animation
		progress.fillAmount = amount;

		comboCounter.SetSprite("combo_" + comboMultiplier);
		comboBG.SetSprite("combo_circle_" + comboMultiplier);

		// The circular effect is visible only above level 1.
		circularEffect.gameObject.SetActive(comboMultiplier > 1);

		ActivateCombo10Effect(comboMultiplier == 10);
	}

	void ActivateCircularEffect(bool activate)
	{
		// Does nothing while the effect object is hidden. A speed of 0 freezes the animator
		// instead of hiding it.
		if (!circularEffect.gameObject.activeSelf)
		{ return; }

		float speed = (activate) ? 1.0f : 0.0f;
		circularEffect.SetFloat("speed", speed);
	}

	void ActivateCombo10Effect(bool activate)
	{
		// These guards turn the per-tick calls from UpdateUI into no-ops, so the max-combo sound
		// plays only once on reaching level 10.
		if (activate && combo10Effect.isPlaying) { return; }
		if (!activate && !combo10Effect.isPlaying) { return; }

		if (activate)
		{
            BMSoundHelper.Play("combo_max");
            combo10Effect.Play();
		}
		else
		{
			// Clear comes before Stop so that particles already emitted vanish at once.
			combo10Effect.Clear();
			combo10Effect.Stop();
		}
	}
}
