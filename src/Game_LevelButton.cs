/*
 * Gates a level-select button by the level number in its object's name, compared with the count of
 * unlocked levels stored in PlayerPrefs, and starts that level when the button is pressed.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class Game_LevelButton : MonoBehaviour
{
    int Num;
    GameManager GM;

    void Awake()
    {
        GM = FindObjectOfType<GameManager>();
        // An unset key reads as 0. Seeding it with 1 keeps the first level open on a fresh
        // install.
        if (PlayerPrefs.GetInt("Game_LevelsUnlocked") == 0)
        {
            PlayerPrefs.SetInt("Game_LevelsUnlocked", 1);
        }
    }

    void OnEnable()
    {
        // Splits the name on runs of non-digits and keeps the last number found, so Level_7 gives
        // 7.
        string[] NumStr = Regex.Split(transform.name, @"\D+");
        foreach (string value in NumStr)
        {
            int Parsed;
            if (int.TryParse(value, out Parsed))
            {
                Num = Parsed;
            }
        }

        if (Num <= PlayerPrefs.GetInt("Game_LevelsUnlocked"))
        {
            // The lock is only ever hidden here; a button already unlocked stays unlocked.
            transform.Find("LevelLock").gameObject.SetActive(false);
        }
    }

    public void LevelButtonPressed()
    {
        if (Num <= PlayerPrefs.GetInt("Game_LevelsUnlocked"))
        {
            // Buttons count from 1 and CurrentLevel from 0.
            GM.CurrentLevel = Num - 1;
            GM.StartGame();
            GM.SM.ClickSound();
        }
    }
}
