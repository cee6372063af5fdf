/*
 * Registers a builder for each named scene, and on Boot creates the ads object and then loads the
 * main menu. Each builder makes GameObjects, adds scripts and sets the references it needs by
 * hand. It then calls Wire, which fills every other public GameObject or Text field that is still
 * null with a new panel named after the field. Hide and Seek finish by building the menu through
 * Menu, handing it their player and child objects.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes as the editor would have: each script's public fields wired to objects
/// named after them, panels carrying a Text.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.Register("MainMenu", () => Menu(null, null));
        SceneManager.Register("hide", Hide);
        SceneManager.Register("seek", Seek);
        SceneManager.Register("GamePlay", GamePlay);
        SceneManager.Register("test", () => new GameObject("test").AddComponent<test>());
    }

    /// <summary>The start: one AdsAPI kept across scenes, then the main menu.</summary>
    public static void Boot()
    {
        Register();
        // Created before the first LoadScene, with both flags set before the menu scene exists.
        var ads = new GameObject("AdsAPI").AddComponent<AdsAPI>();
        ads.rewardedVideoAds = true;
        ads.showTestMenu = true;
        SceneManager.LoadScene("MainMenu");
    }

    static GameObject Panel(string name)
    {
        var g = new GameObject(name);
        g.AddComponent<Text>().text = name;
        return g;
    }

    /// <summary>
    /// Fills only public instance fields, inherited ones included, that are null and not named in
    /// skip. Each field gets its own panel, so no two fields share an object, and fields of any
    /// other type are left alone.
    /// </summary>
    static void Wire(MonoBehaviour script, params string[] skip)
    {
        foreach (var f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(script) is not null || System.Array.IndexOf(skip, f.Name) >= 0) continue;
            if (f.FieldType == typeof(GameObject)) f.SetValue(script, Panel(f.Name));
            else if (f.FieldType == typeof(Text)) f.SetValue(script, Panel(f.Name).GetComponent<Text>());
        }
    }

    static void Menu(GameObject player, GameObject child)
    {
        var menu = new GameObject("MenuScript").AddComponent<MenuScript>();
        menu.Player = player;
        menu.Child = child;
        Wire(menu);
        // Must follow Wire, which supplies these four objects, and they start the scene inactive.
        foreach (var hidden in new[] { menu.singlePlayer, menu.youWinGame, menu.youLoseGame, menu.PauseGame }) hidden.SetActive(false);
    }

    static GameObject Pet(string name, Transform parent)
    {
        var pet = new GameObject(name);
        pet.transform.parent = parent;
        pet.AddComponent<Animation>();
        return pet;
    }

    static void Hide()
    {
        var player = new GameObject("Player") { tag = "Player1" };
        player.AddComponent<CharacterController>();
        var hide = Panel("hideYourSelf");
        hide.GetComponent<Text>().text = "hide yourself";
        hide.AddComponent<yooeffect2>();
        var seeker = new GameObject("seeked") { tag = "seeked" };
        seeker.AddComponent<SeekerChildMovement>();
        seeker.AddComponent<Collider>();
        seeker.transform.position = new Vector3(0, 0, 5);
        var move = player.AddComponent<PlayerMoveToHide>();
        // Set before Wire, so the cat pet is kept rather than replaced by a panel.
        move.cat = Pet("cat", player.transform);
        move.hideYourSelf = hide;
        Wire(move);
        // The menu receives the tagged player and the seeker as its Player and Child.
        Menu(player, seeker);
    }

    static void Seek()
    {
        var seeker = new GameObject("SeekPlayer") { tag = "SeekPlayer" };
        seeker.AddComponent<PlayerMove>();
        var hidden = new GameObject("seeked") { tag = "seeked" };
        hidden.AddComponent<HiddenChildMovement>();
        // PauseSeek hides Player before it looks up the active "SeekPlayer", so they are two objects.
        Menu(null, hidden);
    }

    /// <summary>The networked pet, outside the scene: NetworkManager's SimpleGo.</summary>
    public static GameObject PlayerPrefab()
    {
        var boy = new GameObject("Cartoon Boy_styles_1");
        new GameObject("Cube 2").transform.parent = boy.transform;
        boy.AddComponent<NetworkView>();
        boy.AddComponent<PlayerScript>();
        boy.AddComponent<Collider>();
        var move = boy.AddComponent<Movments>();
        move.cat = Pet("cat", boy.transform);
        move.dog = Pet("dog", boy.transform);
        move.speed = 5;
        // Three custom styles, so indexes 0 to 2 of customStyles exist.
        move.skin = new GUISkin { customStyles = new[] { new GUIStyle(), new GUIStyle(), new GUIStyle() } };
        return SceneManager.Prefab(boy);
    }

    static void GamePlay()
    {
        var manager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        manager.SimpleGo = PlayerPrefab();
        manager.Seekercamera = new GameObject("Seekercamera");
        // LocalPlayer is skipped and stays null.
        Wire(manager, "LocalPlayer");
        new GameObject("Main Camera").AddComponent<ArielViewCam>().transform.position = new Vector3(0, 20, 0);
    }
}
