using UnityEngine;
using UnityEngine.UI;
using EvraTro;

/// <summary>
/// The on-screen points counter and its burst of stars.
/// </summary>
public class Wallet : MonoBehaviour
{
    public static Wallet instance;

    public Text pointsText;
    public ParticleSystem stars;

    public int points;

    void Awake()
    {
        instance = this;
    }

    public void ScorePoints(int points, float delay = 0f)
    {
        StartCoroutine(Utils.ActionRoutine(delay, () => AddPoints(points)));
    }

    /// <summary>
    /// Also bursts one star per point at position.
    /// </summary>
    public void ScorePoints(Vector3 position, int points, float delay = 0f)
    {
        StartCoroutine(Utils.ActionRoutine(delay, () =>
        {
            StarsExplosion(points, position);
            AddPoints(points);
        }));
    }

    public void StarsExplosion(int count, Vector3 position)
    {
        stars.transform.position = position;
        stars.Emit(count);
    }

    void AddPoints(int points)
    {
        this.points += points;
        pointsText.text = this.points.ToString();
    }
}
