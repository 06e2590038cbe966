/*
 * Applies equipped cosmetics to a bear model by editing meshes and materials in its child
 * hierarchy. With autoSetup on, Start applies the saved hat, body, skin and Shicka slots in that
 * order. DisplayCosmetic maps an unlock id to a list index, ignores an id whose cosmetic is of
 * another type, and then either applies the cosmetic or restores the default for that slot.
 * Applying or clearing a skin repaints any hat or body cosmetic that uses the player material and
 * updates playerMaterial. The result is copied to a PlayerController on the same object, if there
 * is one.
 */
using UnityEngine;

public class BearCosmetics : MonoBehaviour
{
    /// <summary>
    /// Material used by hat and body cosmetics flagged isPlayerMaterial; a skin change replaces it.
    /// </summary>
    public Material playerMaterial;
    public bool autoSetup;

    private void Start()
    {
        if (autoSetup)
        {
            // Hat and body go before skin, so the skin step can repaint any hat or body that uses
            // the player material.
            DisplayCosmetic(SaveManager.GetCurrentSave().equipedCosmetics[0], Cosmetic.CosmeticType.Hat);
            DisplayCosmetic(SaveManager.GetCurrentSave().equipedCosmetics[1], Cosmetic.CosmeticType.Body);
            DisplayCosmetic(SaveManager.GetCurrentSave().equipedCosmetics[2], Cosmetic.CosmeticType.Skin);
            DisplayCosmetic(SaveManager.GetCurrentSave().equipedCosmetics[3], Cosmetic.CosmeticType.Shicka);
        }
    }

    public void DisplayCosmetic(int unlockId, Cosmetic.CosmeticType type)
    {
        Debug.Log("组件BearCosmetics--------DisplayCosmetic()=" + unlockId + "; type=" + type);
        // Nothing is applied while the cosmetic list is empty.
        if (CosmeticsManager.cosmeticList.Count == 0)
        {
            return;
        }
        // -1 means the unlock id has no entry, which sends the call to the restore-default branch
        // for the given type.
        int cosmeticId = CosmeticsManager.GetFromUnlockId(unlockId);
        if (cosmeticId != -1 && type != CosmeticsManager.cosmeticList[cosmeticId].type)
        {
            return;
        }

        // Unlock id 50 turns on the rainbow trails and then clears its cosmetic slot; any other
        // body choice turns the trails off.
        if (unlockId == 50)
        {
            DisplayRainbowTrails(true);
            cosmeticId = -1;
        }
        else if (type == Cosmetic.CosmeticType.Body)
        {
            DisplayRainbowTrails(false);
        }

        if (cosmeticId != -1)
        {
            Cosmetic cosmetic = CosmeticsManager.cosmeticList[cosmeticId];
            if (cosmetic.type == Cosmetic.CosmeticType.Hat)
            {
                GameObject cosmeticObj = transform.Find("bear/head/cosmetic").gameObject;
                cosmeticObj.SetActive(true);
                cosmeticObj.GetComponent<MeshFilter>().mesh = cosmetic.model;

                if (cosmetic.isPlayerMaterial)
                {
                    cosmeticObj.GetComponent<MeshRenderer>().material = playerMaterial;
                }
                else
                {
                    cosmeticObj.GetComponent<MeshRenderer>().material = cosmetic.material;
                }

                // A hat with hideBody hides the bear's own head mesh.
                transform.Find("bear/head").GetComponent<MeshRenderer>().enabled = !cosmetic.hideBody;
            }
            else if (cosmetic.type == Cosmetic.CosmeticType.Body)
            {
                GameObject cosmeticObj = transform.Find("bear/body/cosmetic").gameObject;
                cosmeticObj.SetActive(true);
                cosmeticObj.GetComponent<MeshFilter>().mesh = cosmetic.model;

                if (cosmetic.isPlayerMaterial)
                {
                    cosmeticObj.GetComponent<MeshRenderer>().material = playerMaterial;
                }
                else
                {
                    cosmeticObj.GetComponent<MeshRenderer>().material = cosmetic.material;
                }
                transform.Find("bear/body").GetComponent<MeshRenderer>().enabled = !cosmetic.hideBody;
            }
            else if (cosmetic.type == Cosmetic.CosmeticType.Skin)
            {
                // The skin material goes on every direct child of child 0, the bear's body parts.
                for (int i = 0; i < transform.GetChild(0).childCount; i++)
                {
                    transform.GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = cosmetic.material;
                }
                // Slot value 0 means nothing is equipped; otherwise an equipped hat that uses the
                // player material takes the new skin too.
                if (SaveManager.GetCurrentSave().equipedCosmetics[0] != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(SaveManager.GetCurrentSave().equipedCosmetics[0])].isPlayerMaterial)
                {
                    transform.Find("bear/head/cosmetic").GetComponent<MeshRenderer>().material = cosmetic.material;
                }
                if (SaveManager.GetCurrentSave().equipedCosmetics[1] != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(SaveManager.GetCurrentSave().equipedCosmetics[1])].isPlayerMaterial)
                {
                    transform.Find("bear/body/cosmetic").GetComponent<MeshRenderer>().material = cosmetic.material;
                }
                // Kept so later hat or body cosmetics with isPlayerMaterial use this skin.
                playerMaterial = cosmetic.material;
            }
            else if (cosmetic.type == Cosmetic.CosmeticType.Shicka)
            {
                // Shicka parts are the children of child 0/0/0.
                for (int i = 0; i < transform.GetChild(0).GetChild(0).GetChild(0).childCount; i++)
                    transform.GetChild(0).GetChild(0).GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = cosmetic.material;
            }
        }
        else
        {
            // Restores the default look: hides the slot's cosmetic and shows the bear's own mesh,
            // or puts back the default materials.
            if (type == Cosmetic.CosmeticType.Hat)
            {
                transform.Find("bear/head/cosmetic").gameObject.SetActive(false);
                transform.Find("bear/head").GetComponent<MeshRenderer>().enabled = true;
            }
            else if (type == Cosmetic.CosmeticType.Body)
            {
                transform.Find("bear/body/cosmetic").gameObject.SetActive(false);
                transform.Find("bear/body").GetComponent<MeshRenderer>().enabled = true;
            }
            else if (type == Cosmetic.CosmeticType.Skin)
            {
                for (int i = 0; i < transform.GetChild(0).childCount; i++)
                {
                    transform.GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
                }
                // Set before the hat and body checks so the stored material matches what they
                // receive.
                playerMaterial = CosmeticsManager.defaultSkin;
                if (SaveManager.GetCurrentSave().equipedCosmetics[0] != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(SaveManager.GetCurrentSave().equipedCosmetics[0])].isPlayerMaterial)
                {
                    transform.Find("bear/head/cosmetic").GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
                }
                if (SaveManager.GetCurrentSave().equipedCosmetics[1] != 0 && CosmeticsManager.cosmeticList[CosmeticsManager.GetFromUnlockId(SaveManager.GetCurrentSave().equipedCosmetics[1])].isPlayerMaterial)
                {
                    transform.Find("bear/body/cosmetic").GetComponent<MeshRenderer>().material = CosmeticsManager.defaultSkin;
                }
            }
            else if (type == Cosmetic.CosmeticType.Shicka)
            {
                for (int i = 0; i < transform.GetChild(0).GetChild(0).GetChild(0).childCount; i++)
                    transform.GetChild(0).GetChild(0).GetChild(0).GetChild(i).GetComponent<MeshRenderer>().material = CosmeticsManager.defaultShicka;
            }
        }
        // Keeps the player's own copy of the material in step with the bear.
        if (GetComponent<PlayerController>() != null)
        {
            GetComponent<PlayerController>().playerMaterial = playerMaterial;
        }
    }

    private void DisplayRainbowTrails(bool val)
    {
        // Only a bear with a PlayerController has trail objects, at children 0/3/0 and 0/4/0.
        if (!GetComponent<PlayerController>())
        {
            return;
        }
        transform.GetChild(0).GetChild(3).GetChild(0).gameObject.SetActive(val);
        transform.GetChild(0).GetChild(4).GetChild(0).gameObject.SetActive(val);
    }
}
