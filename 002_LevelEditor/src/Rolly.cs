/*
 * Dresses a character's sprite renderers from outfit data in one of two modes: a single set item
 * drawn across all slots, or one item per category for head, face, cloth and body. Init loads the
 * saved choice from character.record and draws only collected items. ChangeCloth and Undress then
 * change the in-memory outfit, RollBack restores the saved choice for one item's category, and
 * SaveCurrentWearing writes the outfit back and calls SaveContext. Sprites come from
 * Closet.SearchCloth using names built from the category number and the item name.
 */
using PriveLio.Context;

using Holoville.HOTween;


using UnityEngine;

using Data;

public class Rolly : BMRecycler
{
	[SerializeField] SpriteRenderer clothBody;
	[SerializeField] SpriteRenderer clothRightArm;
	[SerializeField] SpriteRenderer clothLeftArm;

	[SerializeField] SpriteRenderer accHead;
	[SerializeField] SpriteRenderer accFace;
	[SerializeField] SpriteRenderer accBody;
	[SerializeField] SpriteRenderer accBodyParts;

	Character character;
	/// <summary>
	/// Item number worn in each slot, indexed by category number, with -1 meaning empty. While a
	/// set is worn, every slot is -1.
	/// </summary>
	int[] currentWearingItems = new int[] {-1,-1,-1,-1};
	bool isWearSetItem = false;
	int setItemIndex = -1;

	void Awake()
	{
		// Clears every sprite so that nothing shows before Init.
		UndressAll();
	}

	public void Init()
	{
		character = DataContainer<Root>.Data.character;

		transform.localRotation = Quaternion.Euler(0,0,0);
		transform.localScale = Vector3.one;

		// In set mode the slot array is cleared, so only the set is drawn.
		if(character.record.isWearSetItem)
		{
			isWearSetItem		= character.record.isWearSetItem;
			setItemIndex		= character.record.setItemIndex;

			currentWearingItems	= new int[] {-1,-1,-1,-1};
		}
		else
		{
			isWearSetItem		= false;
			setItemIndex		= -1;

			currentWearingItems	= new int[]
			{
				character.record.headAcc,
				character.record.faceAcc,
				character.record.bodyCloth,
				character.record.bodyAcc
			};
		}

		// Clears sprites left over from earlier use before the saved outfit is redrawn.
		UndressAll();

		if(isWearSetItem)
		{
			Data.CharacterItem item = DataContainer<Root>.Data.GetCharacterItemWithNumber(Data.CharacterItem.Category.Set, setItemIndex);
			if(item != null && item.record.isCollected)
			{
				ChangeCloth(item);
			}
		}
		else
		{
			// An item that has not been collected is skipped: its slot keeps the saved number, but
			// nothing is drawn for it.
			for(int i=0;i<currentWearingItems.Length;++i)
			{
				if(currentWearingItems[i] == -1)
				{
					continue;
				}

				Data.CharacterItem item = DataContainer<Root>.Data.GetCharacterItemWithNumber(i, currentWearingItems[i]);
				if(item != null && item.record.isCollected)
				{
					ChangeCloth(item);
				}
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
	}

	void UndressAll()
	{
		clothBody.sprite		= null;
		clothRightArm.sprite	= null;
		clothLeftArm.sprite		= null;

		accHead.sprite			= null;
		accFace.sprite			= null;
		accBody.sprite			= null;
		accBodyParts.sprite		= null;
	}

	/// <summary>
	/// In set mode only the worn set counts as put on; otherwise only the single items worn.
	/// </summary>
	public bool HasAlreadyPutOn(Data.CharacterItem item)
	{
		if(isWearSetItem)
		{
			var itemNumber = item.number;
			return (item.category == Data.CharacterItem.Category.Set && setItemIndex == itemNumber);
		}
		else
		{
			var category = item.category;
			var itemNumber = item.number;
			// The Set check runs first, so a set's category is never used as an array index.
			return (category != Data.CharacterItem.Category.Set && currentWearingItems[category] == itemNumber);
		}
	}

	public void ChangeCloth(Data.CharacterItem item)
	{
		string[] armNames = new string[] {"body", "arm_r", "arm_l"};
		SpriteRenderer[] clothParts = new SpriteRenderer[] {clothBody, clothRightArm, clothLeftArm};

		string spriteName = string.Empty;

		// Leaving set mode clears every sprite first, so pieces of the set don't stay drawn next
		// to a single item. The Set case below switches set mode back on.
		if(isWearSetItem)
		{
			UndressAll();
		}
		isWearSetItem = false;
		setItemIndex = -1;

		switch(item.category)
		{
			// 이마 장식.
		case Data.CharacterItem.Category.AccessoryHead:
			// Example: a head item named "swimminghat" looks up "<category number>_swimminghat".
			// Only the z offset differs by name.
			spriteName = string.Format("{0}_{1}", item.category, item.name);

			accHead.sprite = Closet.SearchCloth(item.category, spriteName);

			switch(item.name)
			{
			case "swimminghat":
				accHead.transform.localPosition = new Vector3(0, 1.56f, -0.05f);
				break;
			default:
				accHead.transform.localPosition = new Vector3(0, 1.56f, -0.1f);
				break;
			}

			currentWearingItems[Data.CharacterItem.Category.AccessoryHead] = item.number;

			break;
			// 얼굴 장식.
		case Data.CharacterItem.Category.AccessoryFace:
			spriteName = string.Format("{0}_{1}", item.category, item.name);

			accFace.sprite = Closet.SearchCloth(item.category, spriteName);

			switch(item.name)
			{
			case "blusher":
			case "cheekstar":
				accFace.transform.localPosition = new Vector3(0, 0.5f, -0.03f);
				break;
			default:
				accFace.transform.localPosition = new Vector3(0, 0.5f, -0.06f);
				break;
			}

			currentWearingItems[Data.CharacterItem.Category.AccessoryFace] = item.number;

			break;
			// 무늬.
		case Data.CharacterItem.Category.Cloth:
			bool exceptedCloth = false;

			// A cloth uses three sprites with the suffixes body, arm_r and arm_l. A missing part
			// is cleared and marks the cloth as an exception; for example, a body-only item leaves
			// both arms empty.
			for(int i=0;i<clothParts.Length;++i)
			{
				spriteName = string.Format("{0}_{1}_{2}", item.category, item.name, armNames[i]);

				Sprite sprite = Closet.SearchCloth(item.category, spriteName);

				if(sprite != null)
				{
					clothParts[i].sprite = sprite;
				}
				else
				{
					clothParts[i].sprite = null;
					exceptedCloth = true;
				}
			}

			// The body's z depends on the item name only when some part is missing. Otherwise it
			// is -0.05.
			if(exceptedCloth)
			{
				switch(item.name)
				{
				case "fairywing":
					clothBody.transform.localPosition = new Vector3(0, 0, 0.01f);
					break;
				case "wintercoat":
					clothBody.transform.localPosition = new Vector3(0, 0, -0.3f);
					break;
				default:
					clothBody.transform.localPosition = new Vector3(0, 0, -0.05f);
					break;
				}
			}
			else
			{
				clothBody.transform.localPosition = new Vector3(0, 0, -0.05f);
			}

			currentWearingItems[Data.CharacterItem.Category.Cloth] = item.number;

			break;
		case Data.CharacterItem.Category.AccessoryBody:
			spriteName = string.Format("{0}_{1}", item.category, item.name);

			accBody.sprite = Closet.SearchCloth(item.category, spriteName);

			// Only flowerbag has an extra "_parts" sprite. Other body items clear that renderer.
			if(item.name == "flowerbag")
			{
				spriteName = string.Format("{0}_{1}_parts", item.category, item.name);

				accBodyParts.sprite = Closet.SearchCloth(item.category, spriteName);
			}
			else
			{
				accBodyParts.sprite = null;
			}

			currentWearingItems[Data.CharacterItem.Category.AccessoryBody] = item.number;

			break;
		// The set clears everything, then for each of the four slots looks up "<slot
		// number>_<name>", with the slot number used as the category. A missing sprite leaves that
		// slot empty.
		case Data.CharacterItem.Category.Set:
			UndressAll();
			currentWearingItems	= new int[] {-1,-1,-1,-1};

			SpriteRenderer[] sprites = new SpriteRenderer[] {accHead, accFace, clothBody, accBody};

			clothBody.transform.localPosition = new Vector3(0, 0, -0.05f);

			for(int i=0;i<sprites.Length;++i)
			{
				Sprite spr = null;

				// Comparing against clothBody picks out the cloth slot, which is drawn from three
				// parts like a normal cloth item.
				if(sprites[i] != clothBody)
				{
					spriteName = string.Format("{0}_{1}", i, item.name);

					spr = Closet.SearchCloth(i, spriteName);

					if(spr != null)
					{
						sprites[i].sprite = spr;
					}
				}
				else
				{
					exceptedCloth = false;

					for(int j=0;j<clothParts.Length;++j)
					{
						spriteName = string.Format("{0}_{1}_{2}", i, item.name, armNames[j]);

						spr = Closet.SearchCloth(i, spriteName);

						if(spr != null)
						{
							clothParts[j].sprite = spr;
						}
						else
						{
							clothParts[j].sprite = null;
							exceptedCloth = true;
						}
					}

					// With any cloth part missing, the body moves to z -0.21. Otherwise it keeps
					// the -0.05 set above.
					if(exceptedCloth)
					{
						sprites[i].transform.localPosition = new Vector3(0, 0, -0.21f);
					}
				}
			}

			// Set mode is switched back on here, after the reset at the top of the method.
			isWearSetItem = true;
			setItemIndex = item.number;

			break;
		}
	}

	/// <summary>
	/// Empties one slot. Only the Set case leaves set mode.
	/// </summary>
	public void Undress(Data.CharacterItem item)
	{
		switch(item.category)
		{
		case Data.CharacterItem.Category.AccessoryHead:
			accHead.sprite = null;

			currentWearingItems[Data.CharacterItem.Category.AccessoryHead] = -1;

			break;
		case Data.CharacterItem.Category.AccessoryFace:
			accFace.sprite = null;

			currentWearingItems[Data.CharacterItem.Category.AccessoryFace] = -1;

			break;
		case Data.CharacterItem.Category.Cloth:
			clothBody.sprite		= null;
			clothRightArm.sprite	= null;
			clothLeftArm.sprite		= null;

			currentWearingItems[Data.CharacterItem.Category.Cloth] = -1;
			
			break;
		case Data.CharacterItem.Category.AccessoryBody:
			accBody.sprite		= null;
			accBodyParts.sprite	= null;

			currentWearingItems[Data.CharacterItem.Category.AccessoryBody] = -1;

			break;
		case Data.CharacterItem.Category.Set:
			UndressAll();

			currentWearingItems	= new int[] {-1,-1,-1,-1};

			isWearSetItem		= false;
			setItemIndex = -1;

			break;
		}
	}

	/// <summary>
	/// Puts back what the saved record holds. If a set is saved, the whole set is redrawn whatever
	/// item was passed. If a set was being tried on, every saved per-category item is redrawn.
	/// Otherwise only the passed item's category is restored.
	/// </summary>
	public void RollBack(Data.CharacterItem item)
	{
		int index = -1;

		if(character.record.isWearSetItem)
		{
			UndressAll();

			index = character.record.setItemIndex;

			if(index > -1)
			{
				Data.CharacterItem sitem = DataContainer<Root>.Data.GetCharacterItemWithNumber(Data.CharacterItem.Category.Set, index);
				if(sitem != null && sitem.record.isCollected)
				{
					ChangeCloth(sitem);
				}
			}
		}
		else if(item.category == Data.CharacterItem.Category.Set)
		{
			Undress(item);

			// Category numbers below Set cover the per-item categories.
			for(int i=0;i<Data.CharacterItem.Category.Set;++i)
			{
				index = character.GetCategoryItemIndex(i);

				if(index == -1)
				{
					continue;
				}

				Data.CharacterItem sitem = DataContainer<Root>.Data.GetCharacterItemWithNumber(i, index);
				if(sitem != null && sitem.record.isCollected)
				{
					ChangeCloth(sitem);
				}
			}
		}
		else
		{
			Undress(item);

			index = character.GetCategoryItemIndex(item.category);

			if(index > -1)
			{
				Data.CharacterItem sitem = DataContainer<Root>.Data.GetCharacterItemWithNumber(item.category, index);
				if(sitem != null && sitem.record.isCollected)
				{
					ChangeCloth(sitem);
				}
			}
		}
	}

	/// <summary>
	/// Returns -1 for an empty slot.
	/// </summary>
	public int GetCurrentWearIndex(int category)
	{
		return currentWearingItems[category];
	}

	/// <summary>
	/// In set mode every per-category index is saved as -1. Otherwise each slot is saved as -1 when
	/// empty or when its item can't be found, and as its number when the item is collected.
	/// </summary>
	public void SaveCurrentWearing()
	{
		if(isWearSetItem)
		{
			character.record.isWearSetItem	= true;
			character.record.setItemIndex	= setItemIndex;

			for(int i=0;i<Data.CharacterItem.Category.Set;++i)
			{
				character.SetCategoryItemIndex(i, -1);
			}

			character.SaveContext();
		}
		else
		{
			character.record.isWearSetItem	= false;
			character.record.setItemIndex	= -1;

			for(int i=0;i<currentWearingItems.Length;++i)
			{
				int index = currentWearingItems[i];

				if(index == -1)
				{
					character.SetCategoryItemIndex(i, -1);
				}
				else
				{
					Data.CharacterItem item = DataContainer<Root>.Data.GetCharacterItemWithNumber(i, index);

					if(item != null)
					{
						// A found item that has not been collected leaves that category's saved
						// index unchanged.
						if(item.record.isCollected)
						{
							character.SetCategoryItemIndex(i, index);
						}
					}
					else
					{
						character.SetCategoryItemIndex(i, -1);
					}
				}
			}

			character.SaveContext();
		}
	}
}
