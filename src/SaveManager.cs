using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// One save slot. GetCurrentSave hands out the live object, so callers change it in place and
/// SaveFileToDisk writes what they changed.
/// </summary>
[Serializable]
public class Save
{
	// 4 levels of 8 bears; bearID = (levelID - 1) * 8 + slot, as HubManager counts them.
	private const int levelCount = 4;
	private const int bearCount = 32;
	// Cosmetic unlock ids run from 1 to 58, so entry 0 is never used.
	private const int cosmeticCount = 58;

	/// <summary>
	/// True until StartSave first uses the slot; an empty slot starts at the intro scene.
	/// </summary>
	public bool emptySave = true;
	/// <summary>
	/// Chosen once when the slot is started; SaveManager.speedrunSave reads and writes it.
	/// </summary>
	public bool speedrunSave;
	public bool tutorial;
	public bool finalBoss;
	public int coins;
	public bool[] savedBears = new bool[bearCount];
	/// <summary>
	/// Best time per bear in hundredths of a second; 0 means no run yet.
	/// </summary>
	public int[] bestTimes = new int[bearCount];
	public int[] bestCoins = new int[levelCount];
	public bool[] coinDoors = new bool[levelCount];
	public bool[] unlockCosmetics = new bool[cosmeticCount + 1];
	/// <summary>
	/// Unlock id worn per cosmetic type (Hat, Body, Skin, Shicka); 0 is the default look.
	/// </summary>
	public int[] equipedCosmetics = new int[4];

	public int GetSavedBearsCount()
	{
		return CountTrue(savedBears);
	}

	/// <summary>
	/// Bears whose best time is under their gold time; the same test HubManager uses for trophies.
	/// </summary>
	public int GetGoldBearsCount()
	{
		int count = 0;
		for (int i = 0; i < bestTimes.Length && i < HubManager.goldTimes.Length; i++)
		{
			if (bestTimes[i] != 0 && bestTimes[i] / 100f < HubManager.goldTimes[i])
				count++;
		}
		return count;
	}

	public int GetCosmeticCount()
	{
		return CountTrue(unlockCosmetics);
	}

	private static int CountTrue(bool[] flags)
	{
		int count = 0;
		for (int i = 0; i < flags.Length; i++)
		{
			if (flags[i])
				count++;
		}
		return count;
	}
}

/// <summary>
/// The three save slots (A, B and C on the save menu) and the donator flag, which belongs to the
/// whole game. Everything is read from the save file at the first use after a start.
/// </summary>
public static class SaveManager
{
	private const string fileName = "saves.json";
	private const int slotCount = 3;

	private static Save[] saves;
	private static int currentSave = 0;
	private static bool donator;

	private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	/// <summary>
	/// The file's content: every slot and the donator flag.
	/// </summary>
	private class SaveFile
	{
		public bool donator;
		public Save[] saves;
	}

	/// <summary>
	/// Kept in the current slot, so choosing that slot again brings its speedrun mode back.
	/// </summary>
	public static bool speedrunSave
	{
		get { return GetCurrentSave().speedrunSave; }
		set { GetCurrentSave().speedrunSave = value; }
	}

	public static Save GetCurrentSave()
	{
		LoadFileFromDisk();
		return saves[currentSave];
	}

	/// <summary>
	/// Save menu slot button: 0, 1 and 2 are slots A, B and C, in the order UpdateSaveNames labels
	/// them. StartSave and everything after it use this slot.
	/// </summary>
	public static void SelectSave(int id)
	{
		LoadFileFromDisk();
		currentSave = Mathf.Clamp(id, 0, slotCount - 1);
		Debug.Log("组件SaveManager--------SelectSave(id)=" + currentSave + ";emptySave=" + saves[currentSave].emptySave + ";speedrunSave=" + saves[currentSave].speedrunSave);
	}

	/// <summary>
	/// Confirm button of the delete dialog: empties the selected slot and writes the file. The
	/// donator flag is not part of a slot and stays.
	/// </summary>
	public static void DeleteSave()
	{
		LoadFileFromDisk();
		Debug.Log("组件SaveManager--------DeleteSave(id)=" + currentSave);
		saves[currentSave] = new Save();
		SaveFileToDisk();
	}

	/// <summary>
	/// A new speedrun slot starts from zero but keeps the bear's looks: it wears, and owns, what
	/// the first other used slot with an equipped cosmetic wears.
	/// </summary>
	public static void CopySkin()
	{
		Save current = GetCurrentSave();
		for (int i = 0; i < saves.Length; i++)
		{
			// StartSave marks the current slot used before calling this, so it is skipped by index.
			if (i == currentSave || saves[i].emptySave)
				continue;

			bool equiped = false;
			for (int j = 0; j < saves[i].equipedCosmetics.Length; j++)
			{
				if (saves[i].equipedCosmetics[j] != 0)
					equiped = true;
			}
			if (!equiped)
				continue;

			for (int j = 0; j < current.equipedCosmetics.Length; j++)
			{
				int unlockId = saves[i].equipedCosmetics[j];
				current.equipedCosmetics[j] = unlockId;
				if (unlockId > 0 && unlockId < current.unlockCosmetics.Length)
					current.unlockCosmetics[unlockId] = true;
			}
			Debug.Log("组件SaveManager--------CopySkin(from)=" + i + ";to=" + currentSave);
			return;
		}
		Debug.Log("组件SaveManager--------CopySkin()=none");
	}

	public static bool IsDonator()
	{
		LoadFileFromDisk();
		return donator;
	}

	public static void SetDonator(bool value)
	{
		LoadFileFromDisk();
		Debug.Log("组件SaveManager--------SetDonator(value)=" + value.ToString());
		donator = value;
	}

	/// <summary>
	/// Writes every slot and the donator flag as JSON to saves.json in Application.persistentDataPath.
	/// </summary>
	public static void SaveFileToDisk()
	{
		LoadFileFromDisk();
		string path = GetFilePath();
		SaveFile file = new SaveFile();
		file.donator = donator;
		file.saves = saves;
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(file, jsonOptions));
			Debug.Log("组件SaveManager--------SaveFileToDisk()=" + path);
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			Debug.Log("组件SaveManager--------SaveFileToDisk(error)=" + e.Message);
		}
	}

	/// <summary>
	/// Runs once per start: reads the file if there is one, otherwise starts three empty slots.
	/// </summary>
	private static void LoadFileFromDisk()
	{
		if (saves != null)
			return;

		string path = GetFilePath();
		SaveFile file = null;
		if (File.Exists(path))
		{
			try
			{
				file = JsonSerializer.Deserialize<SaveFile>(File.ReadAllText(path), jsonOptions);
				Debug.Log("组件SaveManager--------LoadFileFromDisk()=" + path);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				Debug.Log("组件SaveManager--------LoadFileFromDisk(error)=" + e.Message);
			}
		}
		else
		{
			Debug.Log("组件SaveManager--------LoadFileFromDisk(new)=" + path);
		}

		Save[] loaded = new Save[slotCount];
		for (int i = 0; i < slotCount; i++)
		{
			loaded[i] = file != null && file.saves != null && i < file.saves.Length && file.saves[i] != null ? file.saves[i] : new Save();
			FitArrays(loaded[i]);
		}
		donator = file != null && file.donator;
		saves = loaded;
	}

	/// <summary>
	/// Gives every array its full length, so a file from an older or damaged save still loads.
	/// </summary>
	private static void FitArrays(Save save)
	{
		Save fresh = new Save();
		Array.Resize(ref save.savedBears, fresh.savedBears.Length);
		Array.Resize(ref save.bestTimes, fresh.bestTimes.Length);
		Array.Resize(ref save.bestCoins, fresh.bestCoins.Length);
		Array.Resize(ref save.coinDoors, fresh.coinDoors.Length);
		Array.Resize(ref save.unlockCosmetics, fresh.unlockCosmetics.Length);
		Array.Resize(ref save.equipedCosmetics, fresh.equipedCosmetics.Length);
	}

	private static string GetFilePath()
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}
}
