using System;
using System.Collections.Generic;

/// <summary>
/// The saved profile. A new profile has ads on.
/// </summary>
[Serializable]
public class User
{
    public string Name;
    public string Language;
    public int Money;
    public bool Muted;
    public bool Advertisment = true;
    public bool AllGamesUnlocked;
    public bool FirstTime;
    public bool FirstTimeWilson;
    public bool FirstTimeKoko;
    public bool FirstTimeBrewster;
    public List<string> UnlockedGames;
    public List<Score> Scores;
    public List<int> Items;
}

/// <summary>
/// A level's best score and how many times it was finished.
/// </summary>
[Serializable]
public class Score
{
    public string level;
    public int score;
    public int counter;
}
