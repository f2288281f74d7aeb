/*
 * Each frame, adds speed times the frame time to currentValue until it reaches 100, showing the
 * whole percent and LoadingText meanwhile, then shows Done. The bar fill is currentValue over 100.
 */
using UnityEngine;
using UnityEngine.UI;



public class RadialProgress : MonoBehaviour {

	public GameObject LoadingText;
	public Text ProgressIndicator;
	public Image LoadingBar;
	private float currentValue;
	public float speed;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		if(currentValue<100)
		{
			currentValue += speed * Time.deltaTime;
			ProgressIndicator.text = ((int)currentValue).ToString() + "%";
			LoadingText.SetActive(true);
		}
		else
		{
			LoadingText.SetActive(false);
			ProgressIndicator.text = "Done";
		}

		LoadingBar.fillAmount = currentValue/100;
	}
}
