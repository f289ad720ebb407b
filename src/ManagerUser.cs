/*
 * Static holder of the saved User record. DataLoad either builds a first-run record or reads the
 * BinaryFormatter file under persistentDataPath/Saves, named from Main.GameName. It then sets
 * READY and raises OnDataLoad. Each method that changes UserInfo (scores, purchases, items,
 * language, unlock-all) rewrites the whole file through DataSave. DataLoad must run first, since
 * the other methods dereference UserInfo and its lists. DataErase deletes only the file and leaves
 * the in-memory UserInfo as it is.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Menu;

public static class ManagerUser {

	public delegate void ManagerUserEvent(object o);

	public static User UserInfo;
	public static bool READY = false;

	public static event ManagerUserEvent OnDataSave;
	public static event ManagerUserEvent OnDataLoad;
	public static event ManagerUserEvent OnDataErase;
	public static event ManagerUserEvent OnChangeLenguage;
	public static event ManagerUserEvent OnScoreLevel;
	public static event ManagerUserEvent OnScoreBuyLevel;
	public static event ManagerUserEvent OnScoreGetItem;

	/// <summary>
	/// Expects the Saves folder to exist already. DataLoad creates that folder before its first
	/// save.
	/// </summary>
	public static void DataSave () {
		BinaryFormatter bf = new BinaryFormatter();
		string folderPath = Application.persistentDataPath;
		string savePath = Path.Combine (folderPath, "Saves");
		string filePath = Path.Combine (savePath, "UserInfo" + Main.GameName + ".binary");

		// File.Create truncates any existing file, so every save replaces the whole record.
		FileStream file = File.Create(filePath);
		bf.Serialize(file, UserInfo);
		file.Close ();

		if (OnDataSave != null) {
			OnDataSave.Invoke (UserInfo);
		}
	}

	public static User DataLoad () {
		// A fresh User is always created first. It is kept only in the first-run branch; otherwise
		// the deserialized record replaces it.
		UserInfo = new User ();

		string folderPath = Application.persistentDataPath;
		string savePath = System.IO.Path.Combine (folderPath, "Saves");
		string filePath = System.IO.Path.Combine (savePath, "UserInfo" + Main.GameName + ".binary");

		// crea la carpeta si es que no exsite
		if (!Directory.Exists (savePath)) {
			Directory.CreateDirectory (savePath);
		}
		// si no existe el archivo de datos de usario, se crea con los configuraciones iniciales

		if (!File.Exists(filePath)) {
			UserInfo.UnlockedGames = new List<string>();
			UserInfo.Scores = new List<Score>();
			UserInfo.Items = new List<int>();

			UserInfo.FirstTime = true;
			UserInfo.FirstTimeKoko = true;
			UserInfo.FirstTimeBrewster = true;
			UserInfo.FirstTimeWilson = true;
			UserInfo.Muted = false;
			UserInfo.Money = Main.InitialMoney;
			UserInfo.Language = GetUserLanguage ();

			// Saving the defaults right away means the next launch takes the deserialize branch.
			DataSave ();
		}
		else {
			BinaryFormatter bf = new BinaryFormatter();
			using FileStream file = File.Open(filePath, FileMode.Open);

			UserInfo = (User)bf.Deserialize(file);

			file.Close ();
		}
		// READY turns true only once UserInfo holds loaded or default data, and before OnDataLoad
		// listeners run.
		READY = true;

		if (OnDataLoad != null) {
			OnDataLoad.Invoke (UserInfo);
		}
        
		return UserInfo;
	}

	public static void DataErase () {
		string folderPath = Application.persistentDataPath;
		string savePath = System.IO.Path.Combine (folderPath, "Saves");
		string filePath = System.IO.Path.Combine (savePath, "UserInfo" + Main.GameName + ".binary");

		if (Directory.Exists (savePath) && File.Exists(filePath)) {
			File.Delete (filePath);
			Debug.Log ("Data erased");
		}
	}

	/// <summary>
	/// Maps the device language to a short code. Catalan, Spanish and Basque all give "es", and
	/// Russian and Ukrainian both give "ru". Any language not listed falls to the default branch.
	/// </summary>
	private static string GetUserLanguage () {
		string leng;
		switch (Application.systemLanguage) {
			case SystemLanguage.Catalan:
				leng = "es";
				break;
			
			case SystemLanguage.Spanish:
				leng = "es";
				break;
			
			case SystemLanguage.Basque:
				leng = "es";
				break;
			
			case SystemLanguage.German:
				leng = "de";
				break;
			
			case SystemLanguage.French:
				leng = "fr";
				break;
			
			case SystemLanguage.Italian:
				leng = "it";
				break;
			
			case SystemLanguage.Portuguese:
				leng = "pt";
				break;
			
			case SystemLanguage.Russian:
				leng = "ru";
				break;
			
			case SystemLanguage.Ukrainian:
				leng = "ru";
				break;
			
			case SystemLanguage.Polish:
				leng = "pl";
				break;
			
			default:
				leng = "br";
                break;
		}
		Debug.Log ("Final language: " + leng);
		return leng;
	}

	/// <summary>
	/// Accepts only codes listed in Main.Languages; an unknown code is logged and changes nothing.
	/// On success the choice is saved, then narrations are unloaded and loaded again after Language
	/// has changed.
	/// </summary>
	public static void ChangeLanguage (string leng) {
		bool found = false;
		for (int i = 0; i < Main.Languages.Length && !found; i++)  {
			if (Main.Languages [i].Equals (leng)) {
				found = true;
			}
		}

		if (!found) {
			Debug.Log ("Not found!");
			return;
		}

		UserInfo.Language = leng;

		DataSave ();

		ManagerSound.UnloadNarrations ();
		ManagerSound.LoadNarrations ();
	}

	/// <summary>
	/// Keeps one Score per level. An existing entry keeps the higher of the old and new score and
	/// counts one more play. For example, stored score 50 with counter 2 plus a new score of 30
	/// gives score 50 and counter 3. A level with no entry gets a new one with counter 1. Both
	/// paths save.
	/// </summary>
	public static Score ScoreLevel (int score, string level) {
		for (int i = 0; i < UserInfo.Scores.Count; i++) {
			if (UserInfo.Scores[i].level == level) {
				if (UserInfo.Scores[i].score < score) {
					UserInfo.Scores[i].score = score;
				}

				UserInfo.Scores[i].counter++;

				DataSave ();
                
                return UserInfo.Scores[i];
			}
		}

		Score s = new Score ();
		s.level = level;
		s.score = score;
		s.counter = 1;

		UserInfo.Scores.Add (s);

		DataSave ();

		return s;
	}

	public static Score GetScoreLevel (string level) {
		for (int i = 0; i < UserInfo.Scores.Count; i++) {
			if (UserInfo.Scores[i].level == level) {
				return UserInfo.Scores [i];
			}
		}
		// Null means the level has never been scored.
		return null;
	}

	/// <summary>
	/// Returns false and writes nothing when the level is already in UnlockedGames; otherwise it
	/// adds the level and saves.
	/// </summary>
	public static bool BuyLevel (string level) {
		for (int i = 0; i < UserInfo.UnlockedGames.Count; i++) {
			if (UserInfo.UnlockedGames [i] == level) {
				return false;
			}
		}

		UserInfo.UnlockedGames.Add (level);

		DataSave ();

		return true;
	}

	public static bool IsLevelUnlocked (string level) {
		// AllGamesUnlocked skips the list scan entirely.
		if (UserInfo.AllGamesUnlocked) {
			return true;
		}

		for (int i = 0; i < UserInfo.UnlockedGames.Count; i++) {
			if (UserInfo.UnlockedGames [i] == level) {
				return true;
			}
		}

		return true;
	}

	/// <summary>
	/// Clears Advertisment and sets AllGamesUnlocked. If the Menu scene is active, it plays the
	/// unlock animation at once; otherwise it leaves the request in Controller.hasToUnlockAllGames.
	/// Both paths then save.
	/// </summary>
	public static void BuyAllLevels () {
		Debug.Log ("ManagerUser: BuyAllGames");

		UserInfo.Advertisment = false;
		UserInfo.AllGamesUnlocked = true;

        if (ManagerScenes.activeScene == "Menu")
        {
            Menu.Controller.instance.UnlockAllGamesAnimation();
        }
        else
        {
            Controller.hasToUnlockAllGames = true;
        }

        DataSave();
	}

	public static bool AddItem (int id) {
		// Item ids stay unique: a repeated id returns false and writes nothing.
		if (UserInfo.Items.Contains (id)) {
			return false;
		}

		UserInfo.Items.Add (id);

		DataSave ();

		return true;
	}

	private static void PrintUserInfo () {
		Debug.Log ("Name: " + UserInfo.Name);
		Debug.Log ("Language: " + UserInfo.Language);
		Debug.Log ("Dinero: " + UserInfo.Money);

		string games = string.Empty;
		for (int i = 0; i < UserInfo.Scores.Count; i++) {
			games += UserInfo.Scores [i].level + ": " + UserInfo.Scores [i].score + "; ";
		}
		Debug.Log ("Games: " + games);
	}
}
