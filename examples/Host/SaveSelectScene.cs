// The title scene "save_select": the island backdrop the menu camera flies over, the title canvas
// (logo, start menu, save slots A/B/C, load and delete dialogs, first-run language and quality
// screens, the options panel with the sign-in and cloud buttons) and the "Menu Manager".
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the title scene in code: backdrop, menu camera, title canvas, save-slot and load
    /// dialogs, first-run screens and options, then wires them to MainMenuController and
    /// PlayGamesManager on "Menu Manager".
    /// </summary>
    static void SaveSelect()
    {
        AdsObject();
        Kit.Add<EventSystem>("EventSystem");

        // Backdrop: what the quality, flowers and birds settings switch.
        Kit.Add<Light>("Directional Light");
        Kit.Add<Terrain>("Terrain");
        Kit.At("Island/Waterfall Mist").tag = "HD_FX";
        Kit.At("Island/Flowers").tag = "Flowers";
        Kit.At("Island/Birds").tag = "Birds";
        Kit.Add<Projector>("Island/House/Shadow");
        Kit.Add<TreesManager>("Island/Trees", t =>
        {
            t.fastLeaves = new Material(Shader.Find("Leaves Fast")) { name = "Leaves Fast" };
            t.fancyLeaves = new Material(Shader.Find("Leaves Fancy")) { name = "Leaves Fancy" };
        });
        for (int i = 0; i < 2; i++)
        {
            // Trees are named "Tree 0" and "Tree 1"; each Leaves child gets a one-triangle mesh
            // (three vertices) and a MeshRenderer.
            string leaves = "Island/Trees/Tree " + i + "/Leaves";
            Kit.Add<MeshFilter>(leaves, f => f.sharedMesh = new Mesh { name = "leaves", vertices = new[] { Vector3.zero, Vector3.up, Vector3.right } });
            Kit.Add<MeshRenderer>(leaves);
        }

        // The menu camera (playing the title music) and the two places the intro moves it between.
        GameObject cam = Kit.At("Main Camera", new Vector3(0, 2, -10));
        cam.tag = "MainCamera";
        Kit.Add<Camera>("Main Camera");
        Kit.Add<AudioSource>("Main Camera", a => { a.clip = Kit.Clip("title music", 120); a.loop = true; });
        // Camera Start is the same spot as Main Camera, (0,2,-10), so the move starts where the
        // camera already is.
        Kit.At("Camera Start", new Vector3(0, 2, -10));
        // Camera End is 30 m further along z and 4 m higher, turned 180° about y to look back
        // towards -z and pitched 20° down.
        Kit.At("Camera End", new Vector3(0, 6, 20)).transform.rotation = Quaternion.Euler(20, 180, 0);

        Kit.Text("Canvas/Credits", "Game made by Alex Martin. All music made by Sam Taylor.");
        Kit.Add<RectTransform>("Canvas/Logo");
        Kit.Add<Image>("Canvas/Logo");
        Kit.Text("Canvas/Start Menu/Text", "TAP TO START");
        Kit.Text("Canvas/Version", "v1.0");

        // Save slots: each selects its slot and opens the load dialog on its Start button.
        GameObject loadDialog = Kit.At("Canvas/Load Dialog");
        Button start = Kit.Button("Canvas/Load Dialog/Window/Start");
        string[] slots = { "Save A", "Save B", "Save C" };
        for (int i = 0; i < 3; i++)
        {
            // The for loop shares one i across all lambdas, so without this copy every slot button
            // would see i after the loop, 3.
            int slot = i;
            Kit.Button("Canvas/Save Menu/" + slots[i], () =>
            {
                SaveManager.SelectSave(slot);
                loadDialog.SetActive(true);
                // Moves UI focus to the dialog's Start button, so keyboard or gamepad submit lands
                // there.
                start.Select();
            });
            Kit.Text("Canvas/Save Menu/" + slots[i] + "/Text");
        }
        // Kept so Cancel can hand focus back to the first slot.
        Button saveA = Kit.At("Canvas/Save Menu/Save A").GetComponent<Button>();
        CanvasGroup options = Kit.Add<CanvasGroup>("Canvas/Options");
        Kit.Button("Canvas/Save Menu/Options", () => ShowPanel(options, true));

        MainMenuController menu = Kit.Add<MainMenuController>("Menu Manager");
        PlayGamesManager play = Kit.Add<PlayGamesManager>("Menu Manager");

        // Start was created before the menu existed, so its listener is added here.
        start.onClick.AddPersistentListener(menu.StartSave);
        Kit.Toggle("Canvas/Load Dialog/Window/Speedrun Save");
        Kit.Button("Canvas/Load Dialog/Window/Delete", () => menu.ShowDeleteDialog(true));
        Kit.Button("Canvas/Load Dialog/Window/Cancel", () =>
        {
            loadDialog.SetActive(false);
            saveA.Select();
        });
        Kit.Button("Canvas/Load Dialog/Delete Dialog/Window/Confirm", () =>
        {
            // DeleteSave takes no slot; in this scene only the slot buttons call SelectSave,
            // before the dialog opens.
            SaveManager.DeleteSave();
            menu.ShowDeleteDialog(false);
        });
        Kit.Button("Canvas/Load Dialog/Delete Dialog/Window/Cancel", () => menu.ShowDeleteDialog(false));
        Kit.Add<Image>("Canvas/Loading Screen");
        Kit.Text("Canvas/Loading Screen/Text", "LOADING...");

        // First-run setup (shown when "started" is not 1).
        Kit.Button("Canvas/Language/English", () => menu.SelectLanguage("english"));
        // Same 0 to 3 range as the options panel's Quality slider.
        Kit.Slider("Canvas/Quality/Slider", 0, 3, menu.SelectQuality);
        Kit.Text("Canvas/Quality/Slider/Label");
        Kit.Button("Canvas/Quality/OK", menu.FinishSetup);

        // Options: a panel kept active (both managers read it at Start) and shown by its group.
        SettingsManager settings = Options("Canvas", "Canvas/Options");
        // Hidden through its CanvasGroup right after Options builds it, so the panel stays active
        // but is invisible and not clickable.
        ShowPanel(options, false);
        Kit.Button("Canvas/Options/OK", () => ShowPanel(options, false));
        Kit.Text("Canvas/Options/OK/Text", "OK");
        string content = "Canvas/Options/Panel/Viewport/Content/";
        Kit.Button(content + "Lang/English", () => settings.ChangeLanguage("english"));
        Kit.Button(content + "Google play/Login", play.GooglePlayLogin);
        Kit.Text(content + "Google play/Login/Text");
        Kit.Add<TranslateUI>(content + "Google play/Login/Text", t => t.key = "ui_disconnected");
        Button cloud = Kit.Button(content + "Google play/Cloud Load");
        Button save = Kit.Button(content + "Google play/Cloud Save");

        // These references are set after the whole canvas is built, since the menu component was
        // added before the options content existed.
        menu.logo = Kit.At("Canvas/Logo").GetComponent<RectTransform>();
        menu.cameraStart = Kit.At("Camera Start").transform;
        menu.cameraEnd = Kit.At("Camera End").transform;
        menu.options = Kit.At("Canvas/Options");
        menu.loadingScreen = Kit.At("Canvas/Loading Screen");
        menu.loginButton = Kit.At(content + "Google play/Login");
        menu.cloudButton = cloud;
        menu.saveButton = save;

        // Switched off last, after loadDialog, start and saveA were taken above and every button
        // under them was wired.
        Kit.Off("Canvas/Save Menu", "Canvas/Load Dialog", "Canvas/Load Dialog/Delete Dialog",
            "Canvas/Loading Screen", "Canvas/Language", "Canvas/Quality");
    }

    static void ShowPanel(CanvasGroup g, bool show)
    {
        // Alpha 0 hides the panel; with interactable and blocksRaycasts false it takes no input
        // and lets clicks through to what lies beneath, while the object stays active.
        g.alpha = show ? 1 : 0;
        g.interactable = g.blocksRaycasts = show;
    }
}
