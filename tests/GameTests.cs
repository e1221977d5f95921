using System.IO;
using System.Linq;
using System.Reflection;
using Cratesmith;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Scenes come from the example's builders. The stand-in is one static world: one class, run in turn.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The log is static and shared by every test, so the constructor clears it; each test then
    /// sees only its own console output. This relies on the tests of one class running one after
    /// another.
    /// </summary>
    private static readonly StringWriter s_log = new StringWriter();

    public GameTests()
    {
        System.Console.SetOut(s_log);
        s_log.GetStringBuilder().Clear();
        Scenes.Register();
        // A button left held by an earlier test would otherwise count as already down.
        Input.mouseButton = false;
    }

    private static void Run(int frames) => Program.RunUntil(() => false, frames);

    private static GameManager Load(string scene = "Game")
    {
        SceneManager.LoadScene(scene);
        // Three frames let the scene objects start before they are looked up.
        Run(3);
        return Object.FindObjectOfType<GameManager>();
    }

    private static void Click(float x, float y)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Input.mouseButton = true;
        Run(2);
    }

    [Fact]
    public void MenuNewGameLoadsGameAndQuitQuits()
    {
        Load("Menu");
        Scenes.newGame.onClick.Invoke();
        Player.Frame();
        Assert.NotNull(Object.FindObjectOfType<ACatapult>());
        Assert.Null(Object.FindObjectOfType<AUIMainMenu>());
        Scenes.quit.onClick.Invoke();
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void AimFollowsTheMouseAndClicksOverUiOrWithNothingLeftStartNoShot()
    {
        var gameManager = Load();
        // With the pointer over the UI, the aim still follows the mouse but no shot starts. The
        // aim is taken from the launch point (0, 1), so (10, 11) gives dx 10 and dy 10, which is
        // 45°.
        Object.FindObjectOfType<EventSystem>().pointerOverGameObject = true;
        Click(10, 11);
        Assert.Equal(45, Scenes.catapult.localAimAngle, 3);
        Assert.Equal(ACatapult.StateId.Idle, Scenes.catapult.stateId);

        Object.FindObjectOfType<EventSystem>().pointerOverGameObject = false;
        gameManager.SetFurnatureToThrow(new AFurniture[0]);
        // Releasing first makes the next Click a fresh press rather than a held button. With dx 0
        // the aim is 90°, and an empty throw list leaves the catapult Idle.
        Input.mouseButton = false;
        Click(0, 11);
        Assert.Equal(90, Scenes.catapult.localAimAngle, 3);
        Assert.Equal(ACatapult.StateId.Idle, Scenes.catapult.stateId);
    }

    [Fact]
    public void HoldingChargesAndReleaseFiresACopyOfTheTarget()
    {
        var gameManager = Load();
        var target = gameManager.furnitureTarget;
        Click(10, 11);
        Run(30);
        var director = Scenes.catapult.GetComponentInChildren<PlayableDirector>();
        Assert.Equal(ACatapult.StateId.Shooting, Scenes.catapult.stateId);
        // Thirty frames of holding charge the power to between 0.2 and 0.3.
        Assert.InRange(Scenes.catapult.shotPower, 0.2f, 0.3f);
        Assert.Equal(Scenes.catapult.bendAmount * 2, director.time, 4);

        Input.mouseButton = false;
        Program.RunUntil(() => gameManager.furnitureProjectile != null, 100);
        var piece = gameManager.furnitureProjectile;
        var power = Scenes.catapult.shotPower;
        // Releasing fires the shot and rewinds the director to 0.
        Assert.Equal(0, director.time);
        Assert.NotSame(target, piece);
        Assert.Same(target, piece.target);
        // Vector3.ToString rounds to two decimals, so comparing the strings ignores float noise.
        Assert.Equal(new Vector3(0, 1, 0).ToString(), piece.transform.position.ToString());
        // At power 0.25 the speed is 2 × (5 + 1.25) = 12.5. At the 45° aim, x equals y. The spin
        // is -47.5 deg/s, converted to radians.
        Assert.Equal(2 * (5 + 5 * power), piece.rigidBody.velocity.magnitude, 3);
        Assert.Equal(piece.rigidBody.velocity.x, piece.rigidBody.velocity.y, 3);
        Assert.Equal((-30 - 70 * power) * Mathf.Deg2Rad, piece.rigidBody.angularVelocity.z, 3);
        Assert.Contains("Catapult plays draw", s_log.ToString());
        Assert.Contains("Catapult plays fire", s_log.ToString());
        Player.Frame();
        Assert.Equal(ACatapult.StateId.Idle, Scenes.catapult.stateId);
    }

    [Fact]
    public void RoomPiecesBecomeTargetsThrownInOrderUntilAllAreMoved()
    {
        var gameManager = Load();
        var pieces = Scenes.rooms[0].GetComponentsInChildren<AFurniture>();
        Assert.All(pieces, p => Assert.True(p.furnitureType == AFurniture.FurnitureType.Target && p.rigidBody.isKinematic && p.GetComponent<Collider>().isTrigger));
        Assert.Same(pieces[0], gameManager.furnitureTarget);
        Assert.Equal("FocusedTarget", pieces[0].GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal("Target", pieces[1].GetComponent<Renderer>().sharedMaterial.name);

        // Each shot moves focus to the next piece. The thrown copy uses the projectile material,
        // not the target's.
        Program.Shoot(10, 10, 0.1f);
        Assert.Same(pieces[1], gameManager.furnitureTarget);
        Assert.Equal("Target", pieces[0].GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal("FocusedTarget", pieces[1].GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal("ChairMaterial", gameManager.furnitureProjectile.GetComponent<Renderer>().sharedMaterial.name);
        Assert.False(gameManager.allFurnitureMoved);

        // Marking the last piece as fired leaves no target.
        gameManager.MarkProjectileFired(pieces[1]);
        Assert.Null(gameManager.furnitureTarget);
        Assert.True(gameManager.allFurnitureMoved);
    }

    [Fact]
    public void APieceEnteringTheHouseMovesToTheMappedPointAndTheWallBlocksItOnceClear()
    {
        var gameManager = Load();
        var target = gameManager.furnitureTarget;
        // The house box spans x 19 to 21, so the piece starts inside it and is moved to the room
        // box centred at x 1000.
        var piece = Object.Instantiate(target, new Vector3(20.46f, 3, 0), Quaternion.identity);
        piece.FireProjectile(target, new Vector2(2, 0), 0);
        Program.RunUntil(() => piece.transform.position.x > 500, 5);
        Assert.True(piece.inHouse);
        Assert.Equal("(1002.00, 1.00, 0.00)", piece.transform.position.ToString());
        var toTarget = (target.transform.position - piece.transform.position).X_Z().normalized;
        // Once inside, the velocity is turned horizontally toward the target.
        Assert.Equal(toTarget.x / toTarget.z, piece.rigidBody.velocity.x / piece.rigidBody.velocity.z, 3);

        piece.transform.position = new Vector3(1002, 2, 3);
        piece.rigidBody.velocity = Vector3.zero;
        // The piece is left at rest for six frames before the push. The -20 push along z must be
        // stopped by the wall, not carried through.
        Run(6);
        piece.rigidBody.velocity = new Vector3(0, 0, -20);
        Run(10);
        Assert.InRange(piece.transform.position.z, 0.6f, 3);
    }

    [Fact]
    public void APieceAtRestInTheHouseScoresItsDistanceAndOneOutsideNothing()
    {
        var gameManager = Load();
        var score = SceneSingleton<ScoreManager>.Get(Scenes.catapult, true);
        // Power 0.1 lands outside the house and scores 0. Power 0.9 lands inside and scores its XZ
        // distance to the target.
        var shortShot = Program.Shoot(10, 10, 0.1f);
        Assert.True(shortShot.settled && !shortShot.inHouse);
        Assert.Equal(0, score.points);

        var piece = Program.Shoot(10, 10, 0.9f);
        Assert.True(piece.settled && piece.inHouse);
        Assert.Equal(Vector2.Distance(piece.transform.position.XZ(), piece.target.transform.position.XZ()), score.points, 4);
        Assert.Contains("ScoreUp plays", s_log.ToString());
        Assert.Matches(@"thud\d at volume 1\.00", s_log.ToString());
        Assert.Matches(@"thud\d at volume 0\.0\d", s_log.ToString());
    }

    [Fact]
    public void AMovingPieceCountsAsSettledAtTheTimeout()
    {
        var gameManager = Load();
        var piece = Object.Instantiate(gameManager.furnitureTarget, new Vector3(-200, 0, 0), Quaternion.identity);
        piece.FireProjectile(gameManager.furnitureTarget, new Vector2(), 0);
        // The timeout falls between frames 245 and 255. A piece settled outside the house scores
        // 0.
        Run(245);
        Assert.False(piece.settled);
        Run(10);
        Assert.True(piece.settled);
        Assert.Equal(0, SceneSingleton<ScoreManager>.Get(piece, true).points);
    }

    [Fact]
    public void ARoomThrownAndSettledPlaysTheFanfareThenOpensTheNextRoomAndAfterTheLastTheEndMenu()
    {
        var gameManager = Load();
        // Room 0 holds two pieces, so two shots empty it.
        Program.Shoot(10, 10, 0.9f);
        Program.Shoot(10, 10, 0.9f);
        Run(10);
        Assert.Contains("Fanfare plays", s_log.ToString());
        Assert.True(Scenes.rooms[0].gameObject.activeSelf);
        // About 100 frames after the fanfare, the room closes and the leftover projectiles are
        // removed.
        Run(100);
        Assert.False(Scenes.rooms[0].gameObject.activeSelf);
        Assert.DoesNotContain(AFurniture.all, p => p.furnitureType == AFurniture.FurnitureType.Projectile);
        Assert.Same(Scenes.rooms[1], gameManager.furnitureTarget.GetComponentInParent<AHouseInterior>());

        Program.Shoot(10, 10, 0.9f);
        Program.Shoot(10, 10, 0.9f);
        Program.RunUntil(() => AUIEndGameMenu.current.gameObject.activeSelf, 200);
        Assert.True(AUIEndGameMenu.current.gameObject.activeSelf);
        // The log is cleared so that only output after the end menu is checked; no second fanfare
        // may follow.
        s_log.GetStringBuilder().Clear();
        Run(10);
        Assert.DoesNotContain("Fanfare", s_log.ToString());
    }

    [Fact]
    public void EndMenuBackToMenuLoadsTheMenu()
    {
        Load();
        AUIEndGameMenu.current.gameObject.SetActive(true);
        Scenes.backToMenu.onClick.Invoke();
        Player.Frame();
        Assert.NotNull(Object.FindObjectOfType<AUIMainMenu>());
        Assert.Null(Object.FindObjectOfType<ACatapult>());
    }

    [Fact]
    public void AudioToolsConvertAtTheirBoundsAndPickAClipOfTheList()
    {
        // Twelve semitones double the pitch, and -6.02 dB halves the amplitude. Decibels clamp to
        // the range -60 to 0, and linear values to the range 0 to 1.
        Assert.Equal(2, AudioTools.StToPitch(12), 4);
        Assert.Equal(-12, AudioTools.PitchToSt(0.5f), 4);
        Assert.Equal(-6.02f, AudioTools.LinearToDecibels(0.5f), 2);
        Assert.Equal(0, AudioTools.LinearToDecibels(2));
        Assert.Equal(-60, AudioTools.LinearToDecibels(1e-6f));
        Assert.Equal(-60, AudioTools.LinearToDecibels(0));
        Assert.Equal(0.5f, AudioTools.DecibelsToLinear(-6.0206f), 3);
        Assert.Equal(1, AudioTools.DecibelsToLinear(6));
        Assert.Equal(0, AudioTools.DecibelsToLinear(-60));
        var clips = new[] { new AudioClip(), new AudioClip() };
        // One hundred picks from two clips are expected to reach both.
        Assert.Equal(2, Enumerable.Range(0, 100).Select(i => AudioTools.GetRandomClip(clips)).Distinct().Count());
    }

    [Fact]
    public void SettingsValueIsTheOverrideElseTheDefaultAsset()
    {
        Load("Menu");
        var manager = DontDestroySingleton<ApplicationManager>.Get(true);
        // The override lists the scenes in swapped order, so switching to Menu loads the Game
        // scene.
        var swapped = new ApplicationManagerSettings { scenes = new ApplicationManagerSettings.SceneList() };
        swapped.scenes.values.AddRange(new[] { new SceneId { name = "Game" }, new SceneId { name = "Menu" } });
        manager.settings.overrideValue = swapped;
        manager.SwitchTo(GameScenes.Menu);
        Player.Frame();
        Assert.NotNull(Object.FindObjectOfType<ACatapult>());

        // Without an override, the default asset applies.
        manager.settings.overrideValue = null;
        manager.SwitchTo(GameScenes.Menu);
        Player.Frame();
        Assert.NotNull(Object.FindObjectOfType<AUIMainMenu>());
        Assert.Equal("Target", new AFurnitureSettings.Reference().value.targetMaterial.name);
    }

    [Fact]
    public void TheHouseAndTheRoomDrawTheirSizeBox()
    {
        Load();
        // The gizmo methods are non-public, so they are called through reflection.
        typeof(AHouse).GetMethod("OnDrawGizmosSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Scenes.house, null);
        typeof(AHouseInterior).GetMethod("OnDrawGizmosSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Scenes.rooms[0], null);
        Assert.Contains("wire cube (20.00, 3.00, 0.00) size (2.00, 6.00, 0.00)", s_log.ToString());
        Assert.Contains("wire cube (1000.00, 2.00, 0.00) size (8.00, 4.00, 10.00)", s_log.ToString());
    }
}
