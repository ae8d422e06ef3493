/*
 * Runs one play session. It tracks score and health, with hearts shown by HealthObjects. It pauses
 * and resumes by setting timeScale and the head controller. On game over or Back it saves the last
 * and best scores to player prefs. Start reads saved prefs before enabling the level generator.
 * Other components report progress through AddScores and Mistake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainLogic : MonoBehaviour {
    public int Scores;
    public int Health;

    public GameObject[] PlusOneText;
    public Text[] ScoresLabels;
    public GameObject FinishPanel;
    public GameObject PausePanel;
    public Image HpHint;
    public GameObject[] HealthObjects;
    public GameObject NewRecordText;
    bool _isNewRecord;
    int _bestScores;
    public Toggle SoundToggle;

    void Start() {
        Time.timeScale = 1;
        // Active hearts are always indices 0 to Health-1, which AddHealth and Mistake rely on.
        Health = HealthObjects.Length;
        AudioListener.volume = PlayerPrefs.GetInt("Volume");
        _bestScores = PlayerPrefs.GetInt("BestScores");
        // A best score under 50, including the 0 of a first run, starts the hint level.
        if (_bestScores < 50)
        {
            StartHintLevel();
        }
        // This replaces the volume set from "Volume" above. The stored mute flag sets the toggle,
        // and that same value picks volume 0 or 1.
        AudioListener.volume = (SoundToggle.isOn = PlayerPrefs.GetInt("IsMute") == 1) ? 0 : 1;
        // Enabled last, so the generator starts after StartHintLevel may have reset PartIndex.
        GetComponent<LevelGenerator>().enabled = true;
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }
        if (Time.timeSinceLevelLoad > 5f)
        {
            HpHint.gameObject.SetActive(false);
        }
    }

    public void StartHintLevel()
    {
        GetComponent<LevelGenerator>().PartIndex = 0;
        HpHint.gameObject.SetActive(true);
        
    }

    public void AddScores(int count, Vector3 position) {
        // Cycles through the text pool by score. For example, 3 texts and Scores 4 give index 1.
        // Turning it off and on re-activates a text that is already showing.
        var index = Scores % PlusOneText.Length;
        PlusOneText[index].transform.position = position;
        PlusOneText[index].SetActive(false);
        PlusOneText[index].SetActive(true);
        Scores += count;

        foreach(Text text in ScoresLabels) {
            text.text = "Scores: " + Scores.ToString();
        }
        // Needs an earlier best above 0, so a first run never shows the notice. The flag limits it
        // to once per session.
        if(_bestScores > 0 && Scores > _bestScores && !_isNewRecord)
        {
            GetComponent<NotificationView>().ShowNotify("New record!", new Color(0, 173f / 255f, 1), 3);
            _isNewRecord = true;
        }

        // Only exact multiples count. Going from 199 to 201 with count 2 gives no health.
        if(Scores % 200 == 0)
        {
            AddHealth();
        }
    }

    void OnApplicationPause(bool pause) {
        if(pause) Pause();
    }

    public void Pause() {
        // Blocked after game over, so the pause panel cannot open over the finish panel.
        if (Health <= 0) return;
        Time.timeScale = 0;
        PausePanel.SetActive(true);
        FindObjectOfType<HeadController>().enabled = false;
    }

    public void Resume() {
        Time.timeScale = 1;
        PausePanel.SetActive(false);
        FindObjectOfType<HeadController>().enabled = true;
    }

    public void Back() {
        PlayerPrefs.SetInt("LastScores", Scores);
        if(PlayerPrefs.GetInt("BestScores") < Scores)
        {
            PlayerPrefs.SetInt("BestScores", Scores);
            NewRecordText.SetActive(true);
        }
        // Uses a real-time wait because Back may be pressed while timeScale is 0.
        StartCoroutine(LoadSceneAfterDelay("MenuScene"));
    }

    IEnumerator LoadSceneAfterDelay(string name)
    {
        yield return CoroutineUtil.WaitForRealSeconds(0.2f);
        SceneManager.LoadScene(name);
        yield break;
    }

    void GameOver() {
        Time.timeScale = 0;
        FinishPanel.SetActive(true);
        FindObjectOfType<HeadController>().enabled = false;
        PlayerPrefs.SetInt("LastScores", Scores);
        if(PlayerPrefs.GetInt("BestScores") < Scores)
        {
            PlayerPrefs.SetInt("BestScores", Scores);
            NewRecordText.SetActive(true);
        }
    }

    public void AddHealth()
    {
        if(Health < HealthObjects.Length)
        {
            // Before the increment, Health indexes the first hidden heart.
            HealthObjects[Health].SetActive(true);
            Health++;
            GetComponent<NotificationView>().ShowNotify("+1 HP", new Color(0, 143f / 255f, 1), 3);
        }
    }

    public void Mistake() {
        // Decrementing first means the last active heart is hidden. For example, Health 3 hides
        // index 2.
        Health--;
        HealthObjects[Health].SetActive(false);
        GetComponent<NotificationView>().ShowNotify("Ouch!", new Color(1, 15f / 255f, 0), 3);
        if(Health <= 0)
            GameOver();
    }

    static class CoroutineUtil
    {
        public static IEnumerator WaitForRealSeconds(float time)
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + time)
            {
                yield return null;
            }
        }
    }

}
