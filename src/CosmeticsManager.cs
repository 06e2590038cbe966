/*
 * Holds the game's single catalogue of cosmetics in a static list that Init builds once, and picks
 * entries from it either at random or by id. Init gives out unlock ids in the order entries are
 * added and then sorts the list, so list positions and unlock ids differ; GetFromUnlockId maps an
 * id back to a position. GetRandomID returns a list position. It weights the pick by rarity and
 * makes it less likely to land on items the current save has already unlocked, which it looks up
 * in unlockCosmetics by unlock id. Init must run before either lookup, since both read
 * cosmeticList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CosmeticsManager
{
	/// <summary>
	/// 50 is only the starting capacity; Init adds 58 entries and then swaps this list for a sorted
	/// copy.
	/// </summary>
	public static List<Cosmetic> cosmeticList = new List<Cosmetic>(50);

	/// <summary>
	/// Set only at the end of Init, so these stay null until Init has run.
	/// </summary>
	public static Material defaultSkin;
	public static Material defaultShicka;

	public static void Init()
	{
		// A non-empty list means Init already ran, so a repeat call returns without adding
		// duplicates or loading resources again.
		if (cosmeticList.Count != 0)
		{
			return;
		}
		// Unlock ids come from this counter in the order entries are added: 1 for the first, 58
		// for the last. The save's unlockCosmetics is indexed by these ids, so new entries must go
		// at the end, because inserting or removing one shifts the id of every entry after it.
		int id = 1;
		cosmeticList.Add(new Cosmetic(id++, "强盗面具", "bandit_mask", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "红帽子", "cap", "Red Cap", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "蓝帽子", "cap", "Blue Cap", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "独角兽", "ice_cream_cap", "Ice Cream", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "庞克发型", "punk_hair", "Punk Hair", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "毯帽", "fez", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "王冠", "crown", "Gold Coin", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Epic, false));
		cosmeticList.Add(new Cosmetic(id++, "白色眼睛", "white_eyes", "White Glow", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "大眼睛", "big_eyes", "Big Eyes", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "大耳朵", "big_ears", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "长头发", "long_hair", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "防毒面具", "gas_mask", "Gas Mask", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "膨胀头", "swollen_bear", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true));
		// Skin and Shicka entries pass an empty model name, so they carry no mesh, only a
		// material.
		cosmeticList.Add(new Cosmetic(id++, "北极熊", string.Empty, "Polar Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "肥熊", "fat_body", "Player", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "肌肉熊", "muscular_body", "Player", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "蝴蝶结", "bowtie", "Red Cap", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "黄金熊", string.Empty, "Gold Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Epic, false));
		cosmeticList.Add(new Cosmetic(id++, "黄金希卡", string.Empty, "Gold Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Epic, false));
		cosmeticList.Add(new Cosmetic(id++, "红色希卡", string.Empty, "Red Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "绿色希卡", string.Empty, "Green Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "粉红熊", string.Empty, "Pink Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "眼镜", "glasses", "Red Cap", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "正式服", "capitalus_body", "Capitalus", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "天使环", "angel_ring", "Gold Coin", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "圣诞帽", "santa_hat", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "胡须", "beard", "Fez", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "扭头", "reversed_head", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "黑暗希卡", string.Empty, "Dark Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "白胡子", "beard", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "白头发", "long_hair", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "圣诞头", "santa_set", "Santa", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Epic, false));
		cosmeticList.Add(new Cosmetic(id++, "白领熊", "shirt", "Business Bear", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "红衫", "shirt", "Red Shirt", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Common, true));
		cosmeticList.Add(new Cosmetic(id++, "复古熊", string.Empty, "Retro Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "复古希卡", string.Empty, "Retro Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "香蕉帽", "banana_hat", "Banana", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "圣诞服", "shirt", "Santa Suit", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "沙漠熊", string.Empty, "Desert Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "鳄鱼熊", string.Empty, "Crocodile Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "小狐头", "fennec_bear", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "透明希卡", string.Empty, "Ghost Shicka", Cosmetic.CosmeticType.Shicka, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "彩虹熊", string.Empty, "Rainbow Bear", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Epic, false));
		cosmeticList.Add(new Cosmetic(id++, "熊面具", "bear_mask", "Bear Mask", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "表情脸", "neutral_face", "Neutral Face", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Common, false));
		cosmeticList.Add(new Cosmetic(id++, "无头", "empty", "Player", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "国王服", "shirt", "King Shirt", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Donator, true));
		cosmeticList.Add(new Cosmetic(id++, "熊猫", string.Empty, "Panda", Cosmetic.CosmeticType.Skin, Cosmetic.Rarity.Donator, false));
		cosmeticList.Add(new Cosmetic(id++, "希卡的头", "capitalus_head", "Capitalus", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Donator, true));
		cosmeticList.Add(new Cosmetic(id++, "彩虹痕迹", "cosmetic_plane", "Rainbow Display", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Donator, true));
		cosmeticList.Add(new Cosmetic(id++, "卡通外形", "cartoon_outline", "Black", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "骨架", "bear_skeleton", "Bone", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "舒服", "shirt", "Halloween Shirt", Cosmetic.CosmeticType.Body, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "斧头", "axe_head", "Axe", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, false));
		cosmeticList.Add(new Cosmetic(id++, "南瓜头", "pumpkin", "Pumpkin", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "鬼灯头", "pumpkin_lit", "Pumpkin", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Epic, true));
		cosmeticList.Add(new Cosmetic(id++, "骨头", "skull", "Bone", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Rare, true));
		cosmeticList.Add(new Cosmetic(id++, "皇冠", "big_crown", "Crown", Cosmetic.CosmeticType.Hat, Cosmetic.Rarity.Donator, false));
		// Sorts by slot type in enum order (Hat, Body, Skin, Shicka), then by rarity (Common,
		// Rare, Epic, Donator), then by name. Ids were fixed before the sort, so the fourteenth
		// entry added, a Skin with unlock id 14, ends up after every Hat and Body entry.
		cosmeticList = (from t in cosmeticList
			orderby t.type, t.rarity, t.name
			select t).ToList<Cosmetic>();
		// Loaded by resource name, the same way each cosmetic's material is; a missing resource,
		// or one of another type, gives null through the as cast.
		defaultSkin = (Resources.Load("Player") as Material);
		defaultShicka = (Resources.Load("Shicka") as Material);
	}

	public static int GetRandomID()
	{
		int index = -1;
		Cosmetic.Rarity rarity = Cosmetic.Rarity.Common;
		// Range with int bounds leaves out the maximum, so roll runs from 0 to 100. 96–100 (5 of
		// 101 values) gives Epic, 71–95 (25 values) gives Rare, and 0–70 (71 values) stays Common;
		// Donator is never chosen here.
		int roll = UnityEngine.Random.Range(0, 101);
		if (roll > 95)
		{
			rarity = Cosmetic.Rarity.Epic;
		}
		else if (roll > 70)
		{
			rarity = Cosmetic.Rarity.Rare;
		}
		// Draws positions uniformly until one has the chosen rarity, so within a rarity every item
		// is equally likely.
		while (index == -1)
		{
			int candidate = UnityEngine.Random.Range(0, cosmeticList.Count);
			if (cosmeticList[candidate].rarity == rarity)
			{
				index = candidate;
			}
		}
		// If the pick is already unlocked in the current save, a coin flip (Range(0, 2) yields 0
		// or 1) decides whether to start over, through a recursive call with a fresh rarity roll.
		// An owned item drawn here is therefore kept half the time.
		if (SaveManager.GetCurrentSave().unlockCosmetics[cosmeticList[index].unlockId] && UnityEngine.Random.Range(0, 2) == 1)
		{
			index = GetRandomID();
		}
		// The result is a position in the sorted cosmeticList, not an unlock id; read
		// cosmeticList[index].unlockId to get the id.
		return index;
	}

	/// <summary>
	/// Scans the sorted list for the entry with this unlock id and returns its position. It returns
	/// -1 when nothing matches, for example for 0 or, after Init, for any id above 58.
	/// </summary>
	public static int GetFromUnlockId(int unlockId)
	{
		for (int i = 0; i < cosmeticList.Count; i++)
		{
			if (cosmeticList[i].unlockId == unlockId)
			{
				return i;
			}
		}
		return -1;
	}
}
