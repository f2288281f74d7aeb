/*
 * Grid cell for one character item: Init looks up its data by category and index, and SetItemState
 * shows price, lock mark and dimming from whether the item is buyable and collected. Selection and
 * check marks are separate flags the owner toggles, and a tap is forwarded through onClickItem.
 */
using UnityEngine;
using System;
using PriveLio;
using PriveLio.Diagnostics;

using Data;

public class CharacterItem : BMRecycler
{
    public enum ItemCategory
    {
        HEAD,
        FACE,
        BODY,
        ETC
    }

    public ItemCategory Category
    {
        get;
        private set;
    }

    public int Index
    {
        get;
        private set;
    }

    public string Name { get { return item.name; } }
    public Data.CharacterItem Data { get { return item; } }

    public bool IsChecked { get; private set; }
    public bool IsSelected { get; private set; }

    public Action<CharacterItem> onClickItem;

    [SerializeField] private tk2dBaseSprite image;
    [SerializeField] private tk2dTextMesh price;
    [SerializeField] private tk2dBaseSprite typeMark;

    [SerializeField] GameObject select;
    [SerializeField] GameObject checkMark;
    [SerializeField] GameObject priceRoot;

    Data.CharacterItem item;

    public void Init(int category, int index)
    {
        // Clears selection and check first, since pooled cells are reused.
        UnSelect();
        SetChecked(false);

        // category must match ItemCategory order: 0 HEAD through 3 ETC.
        Category = (ItemCategory)category;
        Index = index;
        item = DataContainer<Data.Root>.Data.GetCharacterItemWithNumber(category, index);

        Debugger.Assert(item != null, "CharacterItem.Init - item is null");

        // Sprite name joins the numeric category, item name and _s: category 0 and name hat give
        // 0_hat_s.
        image.SetSprite(category + "_" + item.name + "_s");
        price.text = item.price.ToString();

        SetItemState();
    }

    void SetItemState()
    {
        // Buyable items show their price until collected; other items are dimmed to alpha 0.4 and
        // show a lock mark until collected.
        if (item.IsBuyable())
        {
            priceRoot.SetActive(!item.record.isCollected);
            typeMark.gameObject.SetActive(false);

            image.color = Color.white;
        }
        else
        {
            var c = Color.white;
            c.a = item.record.isCollected ? 1f : 0.4f;
            image.color = c;

            priceRoot.SetActive(false);
            typeMark.gameObject.SetActive(!item.record.isCollected);
            if (!item.record.isCollected)
            {
                // Daily-reward items get the challenge lock; all other non-buyable items keep the
                // collection lock.
                var tm = "lock_collection";
                if (item.IsCollection())
                {
                    tm = "lock_collection";
                }
                else if (item.IsDailyReward())
                {
                    tm = "lock_challenge";
                }
                typeMark.SetSprite(tm);
            }
        }
    }

    public void SetChecked(bool check)
    {
        IsChecked = check;
        checkMark.SetActive(check);
    }
    
    public void Reset()
    {
        UnSelect();
        onClickItem = null;
        // Returns the cell to BMPool after dropping the callback, so a reused cell does not call
        // its old owner.
        BMPool.Abandon(gameObject);
    }

    public void Update()
    {
        SetItemState();
    }

    public void Select()
    {
        IsSelected = true;
        // Highlight shows only for items not yet collected, though IsSelected is set either way.
        select.SetActive(!item.record.isCollected);
    }

    public void UnSelect()
    {
        IsSelected = false;
        select.SetActive(false);
    }
    
    void OnClickItem()
    {
        if (onClickItem != null)
        {
            onClickItem(this);
        }
    }
}
