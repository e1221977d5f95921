using Cratesmith;

/// <summary>
/// The points scored so far in this scene.
/// </summary>
public class ScoreManager : SceneSingleton<ScoreManager>
{
    public float points { get; private set; }

    public void AddPoints(float amount)
    {
        points += amount;
    }
}
