using System;
using System.Globalization;
using Cratesmith;
using UnityEngine;

/// <summary>
/// Plays the game from the menu: each argument x,y,seconds aims at world point (x, y) of the
/// side-on view and holds the left button that long. Prints a line a shot.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Player.Frame();
        Scenes.newGame.onClick.Invoke();
        Player.Frame();

        for (var i = 0; i < args.Length; i++)
        {
            var shot = Array.ConvertAll(args[i].Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
            var piece = Shoot(shot[0], shot[1], shot[2]);
            var points = SceneSingleton<ScoreManager>.Get(Scenes.catapult, true).points;
            Console.WriteLine($"shot {i + 1}: power {Scenes.catapult.shotPower:F2}, rests at {piece?.transform.position}, "
                + $"{(piece != null && piece.inHouse ? "in the house" : "outside")}, points {points:F2}");
        }

        RunUntil(() => AUIEndGameMenu.current.gameObject.activeSelf, 1000);
        Console.WriteLine($"end menu shown: {AUIEndGameMenu.current.gameObject.activeSelf}");
        Scenes.backToMenu.onClick.Invoke();
        Player.Frame();
        Scenes.quit.onClick.Invoke();
    }

    /// <summary>
    /// Waits for a piece to throw, aims, holds the button, releases, and runs until the piece settles.
    /// Returns the piece, or null when none was fired.
    /// </summary>
    public static AFurniture Shoot(float x, float y, float seconds)
    {
        var gameManager = SceneSingleton<GameManager>.Get(Scenes.catapult, true);
        var before = gameManager.furnitureProjectile;
        RunUntil(() => !gameManager.allFurnitureMoved, 500);
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
        Input.mouseButton = true;
        RunUntil(() => false, (int)(seconds / Time.deltaTime));
        Input.mouseButton = false;
        RunUntil(() => gameManager.furnitureProjectile != before && gameManager.furnitureProjectile.settled, 1000);
        return gameManager.furnitureProjectile != before ? gameManager.furnitureProjectile : null;
    }

    /// <summary>
    /// Runs frames until the condition holds, at most that many.
    /// </summary>
    public static void RunUntil(Func<bool> done, int frames)
    {
        for (var i = 0; i < frames && !done(); i++)
        {
            Player.Frame();
        }
    }
}
