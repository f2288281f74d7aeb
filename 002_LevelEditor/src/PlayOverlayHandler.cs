/// <summary>
/// Dresses the in-play overlay for a package and runs its item buttons. An int param on enter is
/// the package index that picks wing sprites, their placement and the gadget; any other param falls
/// back to package 0. Items are initialised on enter and released on leave, and in between
/// UpdateItems and StopWaitTimer let other code refresh them or stop the hint timer.
/// GetPlayOverlayPosition maps a screen point to world space through the overlay camera.
/// </summary>
public class PlayOverlayHandler : UnityEngine.MonoBehaviour, IUIOverlay, IHandlerBase
{
	public enum ItemForceUnlockType
	{
		NONE,
		NORMAL,
		TIMER,
	}

	[UnityEngine.SerializeField] UnityEngine.Camera cam;
	[UnityEngine.SerializeField] UnityEngine.GameObject curtain;
	[UnityEngine.SerializeField] tk2dBaseSprite leftWing;
	[UnityEngine.SerializeField] tk2dBaseSprite rightWing;
	[UnityEngine.SerializeField]
	UnityEngine.GameObject[]	rightSubWing;
	[UnityEngine.SerializeField]
	UnityEngine.GameObject[] leftSubWing;
	[UnityEngine.SerializeField]
	tk2dBaseSprite gadget;
    [UnityEngine.SerializeField]
    UnityEngine.GameObject[] subGadget;
	[UnityEngine.SerializeField]
	UnityEngine.GameObject timerItemRoot;
	[UnityEngine.SerializeField]
	PlayItem[] items;

	public void DoDataExchange()
	{
		
	}

	public void OnEnterUIOveray(object param)
	{
		// param is an object, so only a boxed int passes this test; null or any other type uses
		// package 0.
		if (param is int)
		{
			SetWingByPackageIndex((int)param);
			SetGadget((int)param);
		}
		else
		{
			SetWingByPackageIndex(0);
			SetGadget(0);
		}

		SetItems();
	}

	public void OnLeaveUIOveray()
	{
		ReleaseItems();
	}

	void SetItems()
	{
		foreach (var item in items) 
		{
			item.Init ();
		}
	}

	public void UpdateItems(ItemForceUnlockType type)
	{
		// Shown on every call and hidden again only for NORMAL; with an empty items array it stays
		// shown whatever the type.
		timerItemRoot.SetActive (true);

		foreach (var item in items) 
		{
			// NONE passes false to each item, NORMAL and TIMER pass true.
			if (type == ItemForceUnlockType.NONE) 
			{
				item.UpdateItem(false);
			}
			else if (type == ItemForceUnlockType.NORMAL)
			{
				item.UpdateItem(true);
				timerItemRoot.SetActive (false);
			}
			else if (type == ItemForceUnlockType.TIMER)
			{
				item.UpdateItem(true);
			}
		}
	}

	public void StopWaitTimer()
	{
		foreach (var item in items) 
		{
			// Only items whose Id is "hint" have their timer stopped.
			if (item.Id == "hint") 
			{
				item.StopTimer();
			}
		}
	}

	void ReleaseItems()
	{
		foreach (var item in items) 
		{
			item.Release ();
		}
	}

	void SetWingByPackageIndex(int index)
	{
		// Sprite names come from the index, e.g. 2 gives "left_wing_2" and "right_wing_2".
		leftWing.SetSprite("left_wing_" + index);
		rightWing.SetSprite("right_wing_" + index);

		// Scale 1.2 is set first; only 8, 9 and the default branch reset it to 1, so 1 and 3 to 7
		// keep 1.2.
		rightWing.transform.localScale = new UnityEngine.Vector3(1.2f, 1.2f, 1f);
        // This branch leaves leftWing's position untouched, so the left wing keeps wherever the
        // previous call placed it.
        if (index == 1 || index == 4)
        {
			rightWing.transform.localPosition = new UnityEngine.Vector3(4.95f, -1.6f, 0);
            rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, -15f);
        }
		else if (index == 3)
		{
			leftWing.transform.localPosition = new UnityEngine.Vector3(-5.15f, -1.0f, 0f);
			rightWing.transform.localPosition = new UnityEngine.Vector3(4.95f, -1.6f, 0f);
			rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, -15f);
		}
        else if (index == 5)
        {
			leftWing.transform.localPosition = new UnityEngine.Vector3(-4.85f, -0.65f, 0);
            rightWing.transform.localPosition = new UnityEngine.Vector3(4.75f, -0.95f, 0);
            rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
        }
        else if (index == 6)
        {
			leftWing.transform.localPosition = new UnityEngine.Vector3(-5.1f, -0.8f, 0);
			rightWing.transform.localPosition = new UnityEngine.Vector3(4.9f, -1.68f, 0);
			rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
        }
		else if (index == 7)
        {
			leftWing.transform.localPosition = new UnityEngine.Vector3(-5.05f, -0.9f, 0);
			rightWing.transform.localPosition = new UnityEngine.Vector3(4.9f, -0.95f, 0);
			rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
        }
		else if (index == 8 || index == 9)
        {
            leftWing.transform.localPosition = new UnityEngine.Vector3(-5.1f, -1.15f, 0);
			rightWing.transform.localPosition = new UnityEngine.Vector3(5.05f, -1.2f, 0);
			rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
			rightWing.transform.localScale = UnityEngine.Vector3.one;
        }
		else
		{
			leftWing.transform.localPosition = new UnityEngine.Vector3(-4.97f, -1.25f, 0);
			rightWing.transform.localPosition = new UnityEngine.Vector3(5.0f, -0.95f, 0);
			rightWing.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);
			rightWing.transform.localScale = UnityEngine.Vector3.one;
		}

		SetSubWingByIndex(index);
	}

	void SetSubWingByIndex(int index)
	{
		// Every sub-wing is turned off first so a package change never leaves an earlier pair
		// showing.
		foreach (var row in rightSubWing) 
		{
			row.SetActive(false);
		}

		foreach (var row in leftSubWing) 
		{
            row.SetActive(false);
		}

        // Index 4 shows pair 0 and index 5 pair 1, so both arrays need at least two entries; other
        // indices show none.
        if (index == 4)
        {
            rightSubWing[0].SetActive(true);
			leftSubWing[0].SetActive(true);
        }
        if (index == 5)
        {
            rightSubWing[1].SetActive(true);
            leftSubWing[1].SetActive(true);
        }
	}

	void SetGadget(int index)
	{
		
		// Reset before the switch because only case 9 shrinks the gadget to 0.9.
		gadget.transform.localScale = UnityEngine.Vector3.one;
		switch (index) 
		{
		case 0:
			// Package 0 reuses the right wing sprite as its gadget.
			gadget.SetSprite("right_wing_0");
			gadget.transform.localPosition = new UnityEngine.Vector3(0.8f, -0.35f, 1f);
			break;
		case 1:
			gadget.SetSprite("fruit_play_pause");
			gadget.transform.localPosition = new UnityEngine.Vector3(0.4f, 0.9f, 1f);
			break;
		case 2:
            gadget.SetSprite("blossom_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(0.07f, 0.75f, -1f);
			break;
		case 3:
            gadget.SetSprite("beach_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(0.365f, -0.315f, -1f);
			break;
		case 4:
            gadget.SetSprite("firefly_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(0.8f, -0.35f, 1f);
            break;
        case 5:
            gadget.SetSprite("tropical_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(-0.5f, 0.625f, -1f);
            break;
        case 6:
            gadget.SetSprite("maple_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(-0.3f, 0.85f, -1f);
            break;
        case 7:
            gadget.SetSprite("winter_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(0.045f, 0.96f, -1f);
            break;
        case 8:
            gadget.SetSprite("swamp_play_pause");
            gadget.transform.localPosition = new UnityEngine.Vector3(0.045f, 0.96f, -1f);
            break;
        case 9:
            gadget.SetSprite("magical_play_pause");
			gadget.transform.localPosition = new UnityEngine.Vector3(0.75f, 0.85f, 0.5f);
			gadget.transform.localScale = UnityEngine.Vector3.one * 0.9f;
            break;
		// Outside 0 to 9 the sprite and position keep their previous values, though the scale was
		// already reset to 1.
		default:
			break;
		}

		SetSubGadget(index);
	}

    void SetSubGadget(int index)
    {
		foreach (var row in subGadget) 
		{
			row.SetActive(false);
		}

        // Only index 4 shows a sub-gadget, the first in the array.
        if (index == 4)
        {
			subGadget[0].SetActive(true);
        }
    }


    public UnityEngine.Vector3 GetPlayOverlayPosition(UnityEngine.Vector3 origin)
    {
        // Unity's ScreenToWorldPoint reads origin.z as the distance in front of the camera.
        return cam.ScreenToWorldPoint(origin);
    }
}
