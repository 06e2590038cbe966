/*
 * Runs an in-world cosmetics shop: when the player enters the trigger, it takes over the camera,
 * hides the player UI and opens the studio panel. The panel's grid is built once from
 * CosmeticsManager.cosmeticList. Clicks on it equip an owned item, open a price window or start a
 * 75-coin lootbox roll. Coins are read from the save when the panel opens and held in money, and
 * each purchase or roll writes them back to the save and to disk. Exit reverses the takeover and
 * saves again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudioManager : MonoBehaviour
{
	public Text moneyDisplay;

	public Text itemNameDisplay;

	/// <summary>
	/// Static and set only at the end of OnTriggerEnter, so Update drives the camera only while the
	/// panel is open; Exit clears it.
	/// </summary>
	public static bool isRunning;

	/// <summary>
	/// Copy of the save's coins, loaded on each entry; each spend writes it back to the save.
	/// </summary>
	private int money;

	/// <summary>
	/// Per-frame angle change in degrees; it keeps the last drag value and decays toward zero, so
	/// the view keeps turning briefly after a drag ends.
	/// </summary>
	private Vector2 camInertia;

	private GameObject studioUICamera;

	private Transform studioUI;

	/// <summary>
	/// Guards InitUI so the grid is cloned only once, and tells UnlockItem whether grid items exist
	/// yet.
	/// </summary>
	private bool isInit;

	/// <summary>
	/// Indexed by the cosmetic's rarity cast to int.
	/// </summary>
	public Color[] rarityColors;

	public Mesh head;

	public Mesh body;

	public Mesh shicka;

	/// <summary>
	/// Index of the open tab, also cast to Cosmetic.CosmeticType and used as the equip slot, so tab
	/// order must match the enum order.
	/// </summary>
	private int currentTab;

	public AudioClip lootboxSound;

	/// <summary>
	/// x is the orbit yaw and y the pitch, both in degrees; Update clamps y to -60..0.
	/// </summary>
	private Vector2 camAngle = new Vector2(200f, -12f);

	/// <summary>
	/// Buy price indexed by rarity cast to int.
	/// </summary>
	private int[] prices = new int[3] { 100, 300, 1250 };

	void Start()
	{
		// Both objects are cached before being deactivated, because GameObject.Find does not
		// return inactive objects.
		this.studioUI = GameObject.Find("Studio UI").transform;
		this.studioUICamera = GameObject.Find("Studio UI Camera");
		this.studioUI.gameObject.SetActive(false);
		this.studioUICamera.SetActive(false);
		Debug.Log("组件StudioManager--------Start()");
	}

	void Update()
	{
		if (isRunning)
		{
			if (TouchButton.cameraDrag != Vector2.zero)
			{
				camInertia = TouchButton.cameraDrag;
			}
			// Adds the inertia before decaying it; with deltaTime 0.02 the factor is 0.08, so
			// about 8% of the remaining spin is lost each frame.
			camAngle += camInertia;
			camAngle.y = Mathf.Clamp(camAngle.y, -60f, 0f);
			camInertia = Vector2.Lerp(camInertia, Vector2.zero, Time.deltaTime * 4f);
			// Look target lies on a unit circle around this object at yaw camAngle.x; for x = 0 it
			// is one unit along negative X.
			Vector3 lookTarget = transform.position + new Vector3(0f - FastMath.Cos(camAngle.x * Mathf.Deg2Rad), 0f, FastMath.Sin(camAngle.x * Mathf.Deg2Rad));
			// The camera sits 3 units from the look target, rotated by pitch y and yaw x.
			Camera.main.transform.position = lookTarget + Quaternion.Euler(camAngle.y, camAngle.x, 0f) * Vector3.forward * 3f;
			Camera.main.transform.LookAt(lookTarget);
			Transform viewport = this.studioUI.Find("Main/Panel/Viewport");
			// Swings the item previews ±10 degrees of yaw around -160 over time.
			float wobble = FastMath.Cos(Time.time) * 10f;
			for (int i = 0; i < 4; i++)
			{
				int childCount = viewport.GetChild(i).childCount;
				for (int j = 0; j < childCount; j++)
				{
					// Children 0 and 1 of each grid item are the base mesh and the cosmetic mesh
					// that SetItemDisplay fills in.
					viewport.GetChild(i).GetChild(j).GetChild(0).eulerAngles = new Vector3(10f, -160f + wobble, 2f);
					viewport.GetChild(i).GetChild(j).GetChild(1).eulerAngles = new Vector3(10f, -160f + wobble, 2f);
				}
				// The content height is one 180-unit row per three items, e.g. 7 items give 3
				// rows, 540 units.
				viewport.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(0f, Mathf.CeilToInt(viewport.GetChild(i).childCount / 3f) * 180);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			Debug.Log("组件StudioManager--------OnTriggerEnter(studioUI)");
			this.studioUI.gameObject.SetActive(true);
			Transform[] childs = this.studioUI.gameObject.GetComponentsInChildren<Transform>();
			for (int i = 0; i <= childs.Length - 1; i++)
			{
				Text txt = childs[i].GetComponent<Text>();
				if (txt != null)
				{
					// Replaces fixed English label texts; every Text under the studio UI is
					// checked on each entry.
					if (txt.text == "Head")
					{
						txt.text = "头部";
					}
					if (txt.text == "Body")
					{
						txt.text = "身体";
					}
					if (txt.text == "Skin")
					{
						txt.text = "皮肤";
					}
					if (txt.text == "Shicka")
					{
						txt.text = "希卡";
					}
					if (txt.text.Contains("BUY LOOTBOX"))
					{
						txt.text = "购买战利品盒\n75";
					}
					Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
				}
				else
				{
					Debug.Log("组件:" + childs[i].name);
				}
			}
			this.studioUICamera.SetActive(true);
			this.InitUI();
			// Places the player on this object turned 180 degrees, with physics off, so the
			// orbiting camera frames them.
			PlayerController.t.position = transform.position;
			PlayerController.t.rotation = transform.rotation * Quaternion.Euler(0f, 180f, 0f);
			PlayerController.instance.EnablePhysics(false);
			GameManager.instance.playerUI.SetActive(false);
			Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Wait;
			camAngle = new Vector2(200f, -12f);
			money = SaveManager.GetCurrentSave().coins;
			moneyDisplay.text = "x" + money;
			Debug.Log("组件StudioManager--------OnTriggerEnter()=" + moneyDisplay.text);
			// The roll always costs 75 coins; the same check is made in CloseWinTab and OpenCase.
			this.studioUI.Find("Main/Open Case").GetComponent<Button>().interactable = money >= 75;
			this.studioUI.Find("Main/Exit").GetComponent<Button>().Select();
			itemNameDisplay.text = string.Empty;
			isRunning = true;
		}
	}

	public void Exit()
	{
		Debug.Log("组件StudioManager--------Exit()");
		GameManager.instance.playerUI.SetActive(true);
		PlayerController.instance.EnablePhysics(true);
		Camera.main.GetComponent<CameraController>().mode = CameraController.CameraMode.Free;
		Camera.main.GetComponent<CameraController>().SetCameraPos(Camera.main.transform.position);
		this.studioUI.gameObject.SetActive(false);
		this.studioUICamera.SetActive(false);
		isRunning = false;
		SaveManager.SaveFileToDisk();
		// Unlock id 0 marks an empty slot, as SetCosmetic writes for the default item, so this
		// needs all four slots filled.
		if (SaveManager.GetCurrentSave().equipedCosmetics[0] != 0 && SaveManager.GetCurrentSave().equipedCosmetics[1] != 0 && SaveManager.GetCurrentSave().equipedCosmetics[2] != 0 && SaveManager.GetCurrentSave().equipedCosmetics[3] != 0)
		{
			PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_ALL_SLOTS_EQUIPPED");
		}
	}

	private void InitUI()
	{
		// Runs once per component; later entries reuse the built grid and rely on UnlockItem to
		// update it.
		if (isInit)
		{
			return;
		}
		isInit = true;
		Transform viewport = this.studioUI.Find("Main/Panel/Viewport");
		for (int i = 0; i < CosmeticsManager.cosmeticList.Count; i++)
		{
			int tab = (int)CosmeticsManager.cosmeticList[i].type;
			// Child 0 of each tab is the template, and clones are appended after it.
			GameObject template = viewport.GetChild(tab).GetChild(0).gameObject;
			int childCount = viewport.GetChild(tab).childCount;
			if (CosmeticsManager.cosmeticList[i].rarity == Cosmetic.Rarity.Donator)
			{
				// Donator items' unlock flag is overwritten with the current donator state each
				// time the grid is built.
				SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[i].unlockId] = SaveManager.IsDonator();
			}
			GameObject item = Object.Instantiate<GameObject>(template, viewport.GetChild(tab));
			// Three columns 180 units apart, starting at x -180 and y -80. The template fills slot
			// 0, so the first clone gets childCount 1, which puts it at x 0, y -80, and childCount
			// 4 gives x 0, y -260.
			item.GetComponent<RectTransform>().anchoredPosition = new Vector2(-180 + 180 * (childCount % 3), -80 - childCount / 3 * 180);
			// The name is the list index, which UnlockItem later uses to find this item.
			item.name = i.ToString();
			this.SetItemDisplay(item.transform, i);
			if (SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[i].unlockId])
			{
				// Child 2 holds the buy button. Owned items lose it and get an equip click, and
				// locked donator items get neither.
				Object.Destroy(item.transform.GetChild(2).gameObject);
				int cosmeticId = i;
				item.GetComponent<Button>().onClick.AddListener(delegate
				{
					SetCosmetic(cosmeticId);
				});
			}
			else if (CosmeticsManager.cosmeticList[i].rarity != Cosmetic.Rarity.Donator)
			{
				int cosmeticId = i;
				item.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(delegate
				{
					OpenBuyWindow(cosmeticId);
				});
			}
		}
		// The templates become the default entries only after all cloning, so the clones still
		// carry child 2 and their previews.
		for (int j = 0; j < 4; j++)
		{
			viewport.GetChild(j).GetComponent<RectTransform>().sizeDelta = new Vector2(0f, Mathf.CeilToInt(viewport.GetChild(j).childCount / 3f) * 180);
			GameObject defaultItem = viewport.GetChild(j).GetChild(0).gameObject;
			defaultItem.transform.GetChild(1).gameObject.SetActive(false);
			defaultItem.GetComponent<Button>().onClick.AddListener(delegate
			{
				// -1 selects the default, which SetCosmetic stores as unlock id 0.
				SetCosmetic(-1);
			});
			Object.Destroy(defaultItem.transform.GetChild(2).gameObject);
		}
	}

	public void SetCosmetic(int id)
	{
		Debug.Log("组件StudioManager--------SetCosmetic(id)=" + id);
		// The counter goes 0 to 3 across calls, and the fourth call resets it and may call
		// SwitchInterstitialAD; SwitchTab shares the same counter.
		if (AdsManager.instance.isDisplayNum4 < 3)
		{
			AdsManager.instance.isDisplayNum4++;
		}
		else
		{
			AdsManager.instance.isDisplayNum4 = 0;
			if (AdsManager.instance.isCanAttack == "2")
			{
				AdsManager.instance.SwitchInterstitialAD();
			}
		}
		int unlockId = (id != -1) ? CosmeticsManager.cosmeticList[id].unlockId : 0;
		// Writes to the slot of the open tab, not the slot matching the item's own type.
		SaveManager.GetCurrentSave().equipedCosmetics[currentTab] = unlockId;
		PlayerController.t.GetComponent<BearCosmetics>().DisplayCosmetic(unlockId, (Cosmetic.CosmeticType)currentTab);
		itemNameDisplay.text = ((id != -1) ? CosmeticsManager.cosmeticList[id].name : "默认");
	}

	public void OpenCase()
	{
		if (money >= 75)
		{
			Debug.Log("组件StudioManager--------OpenCase()");
			if (AdsManager.instance.isCanAttack == "2")
			{
				AdsManager.instance.SwitchInterstitialVideo();
			}
			this.studioUI.Find("Main").gameObject.SetActive(false);
			this.studioUI.Find("Case Opening").gameObject.SetActive(true);
			Transform[] childs = this.studioUI.Find("Case Opening").gameObject.GetComponentsInChildren<Transform>();
			for (int i = 0; i <= childs.Length - 1; i++)
			{
				Text txt = childs[i].GetComponent<Text>();
				if (txt != null)
				{
					if (txt.text.Contains("<color=#FF00C8>5% Epic</color>"))
					{
						txt.text = "<color=#FF00C8>试试你的运气</color>";
					}
					Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
				}
				else
				{
					Debug.Log("组件:" + childs[i].name);
				}
			}
			// OpenCase checks the coins only; the charge happens at the end of the coroutine.
			StartCoroutine(this.CaseOpening());
		}
	}

	private IEnumerator CaseOpening()
	{
		this.studioUI.Find("Case Opening").GetChild(0).gameObject.SetActive(true);
		this.studioUI.Find("Case Opening/Lootbox").GetComponent<Animation>().Play();
		// The item is picked before the animation; the lootbox preview uses rect false, so it gets
		// no rarity colour.
		int r = CosmeticsManager.GetRandomID();
		SetItemDisplay(this.studioUI.Find("Case Opening/Lootbox/lootbox/Cosmetic"), r, false);
		GameManager.instance.Create2DSound(lootboxSound, 100f, 100f, 1f, false);
		// Waits for the lootbox animation and sound before showing the result.
		yield return new WaitForSeconds(4.5f);
		this.studioUI.Find("Case Opening/Lootbox").gameObject.SetActive(false);
		this.studioUI.Find("Case Opening/Win").gameObject.SetActive(true);
		Debug.Log("组件StudioManager--------CaseOpening(Win)");
		Transform[] childs = this.studioUI.Find("Case Opening/Win").gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < childs.Length; i++)
		{
			Text txt = childs[i].GetComponent<Text>();
			if (txt != null)
			{
				if (txt.text == "OK")
				{
					txt.text = "好";
				}
				Debug.Log("组件:" + childs[i].name + "---" + childs[i].GetComponent<Text>().text);
			}
			else
			{
				Debug.Log("组件:" + childs[i].name);
			}
		}
		SetItemDisplay(this.studioUI.Find("Case Opening/Win/Item"), r);
		// Read before the unlock flag is set, so a duplicate is recognised correctly.
		if (!SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[r].unlockId])
		{
			this.studioUI.Find("Case Opening/Win/Text").GetComponent<Text>().text = LanguageManager.GetText("ui_cosm_new") + "\n" + CosmeticsManager.cosmeticList[r].name;
			Debug.Log("组件StudioManager--------CaseOpening(000)=" + this.studioUI.Find("Case Opening/Win/Text").GetComponent<Text>().text);
			SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[r].unlockId] = true;
			UnlockItem(r);
		}
		else
		{
			// Refund by rarity for a duplicate, added before the 75 is taken, e.g. index 1 gives
			// +100 - 75, a net gain of 25 coins.
			int[] refunds = new int[3] { 25, 100, 250 };
			this.studioUI.Find("Case Opening/Win/Text").GetComponent<Text>().text = LanguageManager.GetText("ui_cosm_already_own") + "\n" + CosmeticsManager.cosmeticList[r].name + " !\n" + LanguageManager.GetText("ui_cosm_won") + " " + refunds[(int)CosmeticsManager.cosmeticList[r].rarity] + " " + LanguageManager.GetText("ui_cosm_instead");
			Debug.Log("组件StudioManager--------CaseOpening(111)=" + this.studioUI.Find("Case Opening/Win/Text").GetComponent<Text>().text);
			money += refunds[(int)CosmeticsManager.cosmeticList[r].rarity];
		}
		money -= 75;
		SaveManager.GetCurrentSave().coins = money;
		moneyDisplay.text = "x" + money;
		Debug.Log("组件StudioManager--------CaseOpening(222)=" + moneyDisplay.text);
		// Also updates the in-game coin counter, which is hidden while the studio is open.
		GameObject.Find("GameManager/Canvas/Player UI/Coins UI/Text").GetComponent<Text>().text = "x" + money;
		Debug.Log("组件StudioManager--------CaseOpening(333)=x" + money);
		SaveManager.SaveFileToDisk();
		PlayGamesManager.SetAchievementValue("YOUR_ACHIEVEMENT_ID_COSMETIC_COUNT", SaveManager.GetCurrentSave().GetCosmeticCount(), 25);
		if (CosmeticsManager.cosmeticList[r].rarity == Cosmetic.Rarity.Epic)
		{
			PlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_EPIC_COSMETIC");
		}
	}

	public void OpenBuyWindow(int id)
	{
		Debug.Log("组件StudioManager--------OpenBuyWindow(id)=" + id);
		Cosmetic cosmetic = CosmeticsManager.cosmeticList[id];
		this.studioUI.Find("Main/Buy Item").gameObject.SetActive(true);
		string text = "你想要花费\n" + prices[(int)cosmetic.rarity] + "金币\n购买" + cosmetic.name + "吗？";
		this.studioUI.Find("Main/Buy Item/Window/Text").GetComponent<Text>().text = text;
		Debug.Log("组件StudioManager--------OpenBuyWindow(text)=" + text);
		SetItemDisplay(this.studioUI.Find("Main/Buy Item/Window/Item"), id);
		// Clears the earlier item's handler so one Buy click cannot buy several items; a handler
		// is added back only when the price is affordable.
		this.studioUI.Find("Main/Buy Item/Window/Buy").GetComponent<Button>().onClick.RemoveAllListeners();
		this.studioUI.Find("Main/Buy Item/Window/Buy/Text").GetComponent<Text>().text = LanguageManager.GetText("ui_buy") + "\n" + prices[(int)cosmetic.rarity] + " " + LanguageManager.GetText("ui_coins");
		Debug.Log("组件StudioManager--------OpenBuyWindow(000)=" + this.studioUI.Find("Main/Buy Item/Window/Buy/Text").GetComponent<Text>().text);
		if (money < prices[(int)cosmetic.rarity])
		{
			this.studioUI.Find("Main/Buy Item/Window/Buy").GetComponent<Button>().interactable = false;
		}
		else
		{
			this.studioUI.Find("Main/Buy Item/Window/Buy").GetComponent<Button>().interactable = true;
			this.studioUI.Find("Main/Buy Item/Window/Buy").GetComponent<Button>().onClick.AddListener(delegate
			{
				BuyItem(id);
			});
		}
	}

	public void BuyItem(int id)
	{
		Debug.Log("组件StudioManager--------BuyItem(id)=" + id);
		if (AdsManager.instance.isCanAttack == "2")
		{
			AdsManager.instance.SwitchInterstitialVideo();
		}
		Cosmetic cosmetic = CosmeticsManager.cosmeticList[id];
		// Checks the price again on the click, since money may have changed after the window
		// opened.
		if (money >= prices[(int)cosmetic.rarity])
		{
			SaveManager.GetCurrentSave().unlockCosmetics[CosmeticsManager.cosmeticList[id].unlockId] = true;
			UnlockItem(id);
			money -= prices[(int)cosmetic.rarity];
			SaveManager.GetCurrentSave().coins = money;
			moneyDisplay.text = "x" + money;
			Debug.Log("组件StudioManager--------BuyItem(moneyDisplay)=" + moneyDisplay.text);
			GameObject.Find("GameManager/Canvas/Player UI/Coins UI/Text").GetComponent<Text>().text = "x" + money;
			Debug.Log("组件StudioManager--------BuyItem(000)=x" + money);
			SaveManager.SaveFileToDisk();
			this.studioUI.Find("Main/Buy Item").gameObject.SetActive(false);
		}
	}

	public void UnlockItem(int newItem)
	{
		// Before InitUI there are no grid items; InitUI later reads the unlock flag and builds the
		// item as owned.
		if (isInit)
		{
			Debug.Log("组件StudioManager--------UnlockItem(newItem)=" + newItem);
			// Finds the clone by the index name set in InitUI, inside the tab for the item's type.
			Transform item = this.studioUI.Find("Main/Panel/Viewport").GetChild((int)CosmeticsManager.cosmeticList[newItem].type).Find(newItem.ToString());
			Object.Destroy(item.GetChild(2).gameObject);
			item.GetComponent<Button>().onClick.AddListener(delegate
			{
				SetCosmetic(newItem);
			});
		}
	}

	public void CloseWinTab()
	{
		Debug.Log("组件StudioManager--------CloseWinTab()");
		this.studioUI.Find("Case Opening/Win").gameObject.SetActive(false);
		this.studioUI.Find("Case Opening").gameObject.SetActive(false);
		this.studioUI.Find("Main").gameObject.SetActive(true);
		// Refreshed because the roll changed money since the panel opened.
		this.studioUI.Find("Main/Open Case").GetComponent<Button>().interactable = money >= 75;
	}

	public void SwitchTab(int tab)
	{
		currentTab = tab;
		Debug.Log("组件StudioManager--------SwitchTab(tab)=" + tab);
		if (AdsManager.instance.isDisplayNum4 < 3)
		{
			AdsManager.instance.isDisplayNum4++;
		}
		else
		{
			AdsManager.instance.isDisplayNum4 = 0;
			if (AdsManager.instance.isCanAttack == "2")
			{
				AdsManager.instance.SwitchInterstitialAD();
			}
		}
		Transform viewport = this.studioUI.Find("Main/Panel/Viewport");
		Transform tabSelection = this.studioUI.Find("Main/Panel/Tab Selection");
		for (int i = 0; i < 4; i++)
		{
			viewport.GetChild(i).gameObject.SetActive(i == tab);
			// The selected tab header sits at y 0 and the others at y 10.
			tabSelection.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, (i != tab) ? 10 : 0);
		}
		// Points scrolling at the visible tab's content, whose height Update keeps in step.
		this.studioUI.Find("Main/Panel").GetComponent<ScrollRect>().content = viewport.GetChild(tab).GetComponent<RectTransform>();
	}

	/// <summary>
	/// Fills a preview holder: child 0 is the base mesh and child 1 the cosmetic mesh; rect tints
	/// the holder's Image with the rarity colour.
	/// </summary>
	private void SetItemDisplay(Transform itemHolder, int cosmeticId, bool rect = true)
	{
		Debug.Log("组件StudioManager--------SetItemDisplay(cosmeticId)=" + cosmeticId);
		Cosmetic cosmetic = CosmeticsManager.cosmeticList[cosmeticId];
		if (rect)
		{
			itemHolder.GetComponent<Image>().color = rarityColors[(int)cosmetic.rarity];
		}
		// hideBody hides the base mesh; the type cases below still change its mesh and material.
		itemHolder.GetChild(0).gameObject.SetActive(!cosmetic.hideBody);
		switch (cosmetic.type)
		{
		case Cosmetic.CosmeticType.Hat:
			itemHolder.GetChild(1).gameObject.SetActive(true);
			itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
			itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = head;
			itemHolder.GetChild(1).GetComponent<MeshFilter>().mesh = cosmetic.model;
			itemHolder.GetChild(1).GetComponent<MeshRenderer>().material = cosmetic.material;
			break;
		case Cosmetic.CosmeticType.Body:
			itemHolder.GetChild(1).gameObject.SetActive(true);
			itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
			itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = body;
			itemHolder.GetChild(1).GetComponent<MeshFilter>().mesh = cosmetic.model;
			itemHolder.GetChild(1).GetComponent<MeshRenderer>().material = cosmetic.material;
			break;
		case Cosmetic.CosmeticType.Skin:
			// Skins and Shicka items only recolour the base mesh, so the extra mesh is hidden.
			itemHolder.GetChild(1).gameObject.SetActive(false);
			itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = cosmetic.material;
			itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = head;
			break;
		case Cosmetic.CosmeticType.Shicka:
			itemHolder.GetChild(1).gameObject.SetActive(false);
			itemHolder.GetChild(0).GetComponent<MeshRenderer>().material = cosmetic.material;
			itemHolder.GetChild(0).GetComponent<MeshFilter>().mesh = shicka;
			break;
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Marks the camera's look target with the same formula Update uses, for placing the studio
		// in the editor.
		Gizmos.DrawCube(transform.position + new Vector3(0f - FastMath.Cos(camAngle.x * Mathf.Deg2Rad), 0f, FastMath.Sin(camAngle.x * Mathf.Deg2Rad)), Vector3.one * 0.2f);
	}
}
