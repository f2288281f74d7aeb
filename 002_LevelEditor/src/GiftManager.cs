/*
 * Keeps a table of levels that hand out a one-time gift, and grants those gifts. Initialize picks
 * one of two fixed tables by the data postfix and appends a 100-coin gift at level 59 of every
 * package. The static methods delegate to the singleton instance to check whether a level has a
 * gift, whether it was received and what it gives, and to grant it. Received state is kept in
 * PlayerPrefs, with one key per pack and level.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio;
using Data;
using PriveLio.Diagnostics;

public class GiftManager : SingletonMonoBehaviour<GiftManager> 
{
	protected class GiftLevel
	{		
		private string PREFIX = "MFJ_GIFT_";
		
		public GiftLevel(int packNum,int lvNum,string giftType,int amount)
		{
			PackNum = packNum;
			LvNum = lvNum;
			GiftType = giftType;
			Amount = amount;
		}
		public int PackNum{get;private set;}
		public int LvNum{get;private set;}
		public string GiftType{get;private set;}
		public int Amount{get;private set;}
		public bool HasReceived()
		{
			// Only the key's presence counts. For example, pack 0 level 3 checks MFJ_GIFT_0_3; the
			// stored value 0 is never read.
			bool hasReceived = PlayerPrefs.HasKey(PREFIX + PackNum.ToString() + "_" + LvNum.ToString());
			return hasReceived;
		}
		public void GetGift()
		{
			if(GiftType == "coin")
			{
				CoinManager.Add(Amount,"game");
			}
			else if(GiftType == "heart")
			{
				// Hearts use a fixed argument, so Amount is ignored for this type. Types other
				// than coin and heart go to the Wallet by name.
				HeartManager.ActivateUnlimitedHeart(3600);
			}
			else
			{
				Wallet.Gain(GiftType, Amount);
				Wallet.Save();
			}
			
			// Granting does not check HasReceived itself, so callers should test IsGiftReceived
			// first to avoid granting a gift twice.
			PlayerPrefs.SetInt(PREFIX + PackNum.ToString() + "_" + LvNum.ToString(), 0);
			PlayerPrefs.Save();
		}
	}
	private List<GiftLevel> giftLevels = new List<GiftLevel>()
		
		{new GiftLevel(0,3,"shuffle",1),new GiftLevel(0,6,"hint",1),new GiftLevel(0,9,"bomb",1),new GiftLevel(0,12,"timer",1),new GiftLevel(0,15,"heart",1)};
			
	
	private List<GiftLevel> giftLevelsForC = new List<GiftLevel>()
		
		{new GiftLevel(0,2,"shuffle",1),new GiftLevel(0,8,"hint",1),new GiftLevel(0,11,"bomb",1),new GiftLevel(0,15,"heart",1),new GiftLevel(0,50,"timer",1)};

	private void InitInternal()
	{
		// Any postfix other than A switches to the second table. Because giftLevels then refers to
		// the same list object as giftLevelsForC, the coin entries added below go into that list
		// as well.
		if(DataContainer<Root>.GetPostfix() != "A")
		{
			giftLevels.Clear();
			giftLevels = giftLevelsForC;
		}

		// Each call appends another coin entry per package, so Initialize should run once; the
		// lookups below use the first match.
		for(int p=0;p<DataContainer<Root>.Data.packages.Length;p++)
		{
			GiftLevel gl = new GiftLevel(p,59,"coin",100);
			giftLevels.Add(gl);
		}
		
	}

	private bool IsGiftLevelInternal(int packNum, int lvNum)
	{		
		bool isGiftLevel = false;
		
        foreach(GiftLevel gl in giftLevels)
        {
            if(gl.PackNum == packNum && gl.LvNum == lvNum)
            {
                isGiftLevel = true;
                break;
            }
        }

		return isGiftLevel;
	}
	
	private bool IsGiftReceivedInternal(int packNum, int lvNum)
	{
		GiftLevel giftLevel = giftLevels.Find((gl)=>
           	{
               return gl.PackNum == packNum && gl.LvNum == lvNum;
           	});
		Debugger.Assert(giftLevel != null, "GiftLevel.IsGiftReceived - gift level is null");
			
        return giftLevel.HasReceived();
	    
	}

	private void GetGiftInternal(int packNum, int lvNum)
	{
		GiftLevel giftLevel = giftLevels.Find((gl)=>
           	{
               return gl.PackNum == packNum && gl.LvNum == lvNum;
           	});
		Debugger.Assert(giftLevel != null, "GiftLevel.IsGiftReceived - gift level is null");
		
        giftLevel.GetGift();
	}
	
	private KeyValuePair<string, int> GetGiftInfoInternal(int packNum, int lvNum)
	{
		GiftLevel giftLevel = giftLevels.Find((gl)=>
           	{
               return gl.PackNum == packNum && gl.LvNum == lvNum;
           	});
		
        // There is no null check here: a level without an entry makes giftLevel null and the
        // property access throws, so callers should check IsGiftLevel first.
        return new KeyValuePair<string, int>(giftLevel.GiftType, giftLevel.Amount);
	}

	

	#region public static

	public static void Initialize()
	{
		GiftManager.Instance.InitInternal();
	}
	
	public static bool IsGiftLevel(int packNum, int lvNum)
	{
		return GiftManager.Instance.IsGiftLevelInternal(packNum, lvNum);
	}
	
	public static bool IsGiftReceived(int packNum, int lvNum)
	{
		return GiftManager.Instance.IsGiftReceivedInternal(packNum, lvNum);
	}

	public static void GetGift(int packNum, int lvNum)
	{
		GiftManager.Instance.GetGiftInternal(packNum, lvNum);
	}
	
	public static KeyValuePair<string, int> GetGiftInfo(int packNum, int lvNum)
	{
		return GiftManager.Instance.GetGiftInfoInternal(packNum, lvNum);
	}
	#endregion
}
