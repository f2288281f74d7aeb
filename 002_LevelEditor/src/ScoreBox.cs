/*
 * Floating score text. Init sets the text, position and style and hides it. Play shows it after
 * 0.1 s, floats it up, fades it out and returns it to BMPool when done. Init resets color and
 * scale each time, so SetFontScale must come after Init.
 */
using UnityEngine;

public class ScoreBox : BMRecycler {
	[SerializeField]
	tk2dTextMesh scoreText;

	Vector3 originPos;
	Color32 textColor = new Color32(255, 206, 0, 255);
	
	public void Init(int _score, Vector3 _pos)
	{
		scoreText.text = "" + _score;
		// The z is lowered by one from the given position before it is stored, so the float starts
		// from that shifted point.
		_pos.z--;

		transform.localPosition = _pos;
		originPos = _pos;
		
		gameObject.SetActive(false);

		scoreText.color = textColor;

		scoreText.scale = new Vector3(0.53f, 0.53f, 1f);
	}
	
	public void Init(string _scoreText, Vector3 _pos)
	{
		scoreText.text = _scoreText;
		_pos.z--;

		transform.localPosition = _pos;
		originPos = _pos;
		
		gameObject.SetActive(false);

		scoreText.color = textColor;

		scoreText.scale = new Vector3(0.53f, 0.53f, 1f);
	}

	public void SetFontScale(Vector3 scale)
	{
		scoreText.scale = scale;
	}

	public void Play() {
		Holoville.HOTween.SequenceParms sparms = new Holoville.HOTween.SequenceParms();
		sparms.OnComplete(() =>
		{
			BMPool.Abandon(this.gameObject);
		});
		Holoville.HOTween.Sequence sq = new Holoville.HOTween.Sequence(sparms);
		Holoville.HOTween.TweenParms tparms = new Holoville.HOTween.TweenParms();

		// Timeline: shown at 0.1 s, rises 0.3 units from 0.1 to 0.6 s, fades from 0.4 to 1.0 s,
		// then goes back to the pool.
		Vector3 targetPos = originPos;
		targetPos.y += 0.3f;
		
		sq.AppendInterval(0.1f);
		sq.AppendCallback(()=>
		{
			gameObject.SetActive(true);
		});
		tparms.Prop("localPosition", targetPos);
		sq.Insert(0.1f, Holoville.HOTween.HOTween.To(transform, 0.5f, tparms));

		Color c = textColor;
		c.a = 0;
		tparms = new Holoville.HOTween.TweenParms();
		tparms.Prop("color", c);
		sq.Insert(0.4f, Holoville.HOTween.HOTween.To(scoreText, 0.6f, tparms));

		sq.Play();
	}
}
