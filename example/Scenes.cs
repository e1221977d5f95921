/*
 * Builds the Menu and Game scenes in code and registers the builders under those scene names, so
 * Register must run before any LoadScene. Each builder makes a root, deactivates it, adds objects
 * and components, fills private serialized fields by reflection, and then activates the root, so
 * Awake and OnEnable run only after the wiring is done. The static fields hand the buttons,
 * catapult, house and rooms to the caller and are reassigned on each build.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scenes: each is built under an inactive root, its fields set as an
/// inspector would, then activated, as a scene load does.
/// </summary>
public static class Scenes
{
    public static Button newGame;
    public static Button quit;
    public static Button backToMenu;
    public static ACatapult catapult;
    public static AHouse house;
    public static readonly List<AHouseInterior> rooms = new List<AHouseInterior>();

    public static void Register()
    {
        SceneManager.builders["Menu"] = BuildMenu;
        SceneManager.builders["Game"] = BuildGame;
    }

    private static void BuildMenu()
    {
        var root = Make("Menu", null);
        // With the root inactive, AddComponent does not wake components, so the reflection below
        // fills their fields before the final SetActive(true) sends Awake and OnEnable.
        root.SetActive(false);
        var menu = Make("MainMenu", root.transform).AddComponent<AUIMainMenu>();
        newGame = Make("New Game", menu.transform).AddComponent<Button>();
        quit = Make("Quit", menu.transform).AddComponent<Button>();
        Set(menu, "m_buttonNewGame", newGame);
        Set(menu, "m_buttonQuit", quit);
        root.SetActive(true);
    }

    private static void BuildGame()
    {
        var root = Make("Game", null);
        root.SetActive(false);

        var sideOn = Make("SideOn", root.transform).AddComponent<SideOnGameplay>();
        // The object sits at x 20 and the box is offset down by half its height, so the ground's
        // top is at y 0 and it spans x from -30 to 70 in world space.
        Box(Make("Ground", sideOn.transform, new Vector3(20, 0, 0)), new Vector3(0, -0.5f, 0), new Vector3(100, 1, 10), false);
        var catapultObject = Make("Catapult", sideOn.transform);
        Make("Arm", catapultObject.transform).AddComponent<PlayableDirector>().duration = 2;
        var catapultAudio = catapultObject.AddComponent<CatapultAudio>();
        Clips(catapultAudio, "m_drawClips", "draw");
        Clips(catapultAudio, "m_fireClips", "fire");
        catapult = catapultObject.AddComponent<ACatapult>();

        var houseObject = Make("HouseFront", sideOn.transform, new Vector3(20, 0, 0));
        house = houseObject.AddComponent<AHouse>();
        // Setting overrideValue makes settings.value return this instance instead of the default
        // asset. Its 2 by 6 size matches the trigger box below, which covers x 19 to 21 and y 0 to
        // 6 in world space.
        house.settings.overrideValue = new AHouseSettings { size = new Vector2(2, 6) };
        Box(houseObject, new Vector3(0, 3, 0), new Vector3(2, 6, 10), true);
        Set(house, "m_furnatureEntrySensor", houseObject.AddComponent<FurnitureSensor>());

        // Tagged MainCamera so that Camera.main, which the caller uses to turn world aim points
        // into screen positions, finds this camera.
        Make("ExteriorCamera", sideOn.transform, new Vector3(10, 5, -20)).AddComponent<AExteriorCamera>().gameObject.AddComponent<Camera>().gameObject.tag = "MainCamera";
        Make("EventSystem", root.transform).AddComponent<EventSystem>();

        // At x 1000, the rooms built relative to it lie far from the side-on ground, which ends at
        // x 70.
        var interior = Make("Interior", root.transform, new Vector3(1000, 0, 0)).AddComponent<InteriorGameplay>();
        var roomsObject = Make("Rooms", interior.transform);
        // The list is static and BuildGame runs on each load of Game, so the old rooms are dropped
        // first.
        rooms.Clear();
        Room(roomsObject.transform, "Room 1", "Chair", new Vector3(-2, 0, 5), "Table", new Vector3(2, 0, 7));
        Room(roomsObject.transform, "Room 2", "Lamp", new Vector3(0, 0, 4), "Sofa", new Vector3(-1, 0, 8));
        roomsObject.AddComponent<AInteriorRooms>();
        Make("InteriorCamera", interior.transform, new Vector3(0, 5, -10)).AddComponent<Camera>().gameObject.AddComponent<AInteriorCamera>();

        var sounds = Make("Sounds", root.transform);
        // An inactive parent keeps these AudioSource objects inactive in the hierarchy even after
        // the root activates; GameManager only holds references to them.
        sounds.SetActive(false);
        var gameManager = Make("GameManager", root.transform).AddComponent<GameManager>();
        gameManager.scoreUpSfx = Sound(sounds.transform, "ScoreUp");
        gameManager.roundEndFanfare = Sound(sounds.transform, "Fanfare");

        var endMenu = Make("EndMenu", root.transform);
        backToMenu = Make("Back to menu", endMenu.transform).AddComponent<Button>();
        Set(endMenu.AddComponent<AUIEndGameMenu>(), "backToMenu", backToMenu);

        root.SetActive(true);
    }

    /// <summary>
    /// A room with a floor, a one-way front wall at its origin and two pieces.
    /// </summary>
    private static void Room(Transform parent, string name, string first, Vector3 firstAt, string second, Vector3 secondAt)
    {
        var room = Make(name, parent).AddComponent<AHouseInterior>();
        room.settings.overrideValue = new AHouseInteriorSettings { size = new Vector3(8, 4, 10) };
        rooms.Add(room);
        Box(Make("Floor", room.transform), new Vector3(0, -0.5f, 10), new Vector3(20, 1, 40), false);
        var wall = Make("FrontWall", room.transform);
        // A solid wall 0.2 deep and a trigger 2 deep share the centre at y 2, so the trigger
        // reaches 1 unit to either side of the wall plane.
        Box(wall, new Vector3(0, 2, 0), new Vector3(20, 4, 0.2f), false);
        Box(wall, new Vector3(0, 2, 0), new Vector3(20, 4, 2), true);
        wall.AddComponent<FurnatureOneWayCollider>();
        Piece(room.transform, first, firstAt);
        Piece(room.transform, second, secondAt);
    }

    private static void Piece(Transform room, string name, Vector3 at)
    {
        var piece = Make(name, room, at);
        // A unit box centred half a unit up puts the piece's bottom at its origin, so the piece
        // rests on the floor top at y 0.
        Box(piece, new Vector3(0, 0.5f, 0), Vector3.one, false);
        piece.AddComponent<Renderer>().sharedMaterial = new Material { name = name + "Material" };
        Clips(piece.AddComponent<ProjectileAudio>(), "m_impactClips", "thud");
        piece.AddComponent<AFurniture>();
    }

    private static GameObject Sound(Transform parent, string name)
    {
        var source = Make(name, parent).AddComponent<AudioSource>();
        source.clip = new AudioClip { name = name };
        return source.gameObject;
    }

    private static void Clips(Component component, string field, string name)
    {
        // Fills a private AudioClip array field with two clips named after name, for example draw1
        // and draw2.
        Set(component, field, new[] { new AudioClip { name = name + "1" }, new AudioClip { name = name + "2" } });
    }

    /// <summary>
    /// A new object under parent at a position relative to it.
    /// </summary>
    private static GameObject Make(string name, Transform parent, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    private static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
    }

    private static void Set(object target, string field, object value)
    {
        // Looks up a non-public instance field by name on the target's type. If no field matches,
        // GetField gives null and SetValue throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
