/*
 * A popup shown before a level starts. Each time it is enabled, it registers with EscapeController
 * and refills its texts from the saved info of MapController.numberLevel. StartLevel spends a life
 * and loads the Splash scene with the game as the target, and ClosePopup only hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartView : MonoBehaviour, IEscape
{
    [SerializeField]
    private Text levelText = null;
    [SerializeField]
    private Slider sliderStars = null;
    [SerializeField]
    private GameObject[] starsOpen = null;
    [SerializeField]
    private Text bestScoreText = null;
    [SerializeField]
    private Text bestTimeText = null;

    void Start ()
    {
		
	}

    private void OnEnable()
    {
        EscapeController.instance.AddEscape(this);
        UpdateUI();
    }

    void Update ()
    {
		
	}

    /// <summary>
    /// Обновить UI
    /// </summary>
    public void UpdateUI()
    {
        levelText.text = LanguageItem.instance.GetText(LanguageItem.ELanguageType.Level) + " " + MapController.numberLevel;
        InfoLevels.LevelInfo info = InfoLevels.GetLevelInfo(MapController.numberLevel);
        int countStars = info.countStars;
        float value = 0;
        // The slider maps stars to a fill value: 2 gives 0.5, 3 gives 1, and any other count,
        // including 1, gives 0.
        value = countStars == 2 ? 0.5f : value;
        value = countStars == 3 ? 1f : value;
        sliderStars.value = value;

        for (int i = 0; i < starsOpen.Length; i++)
        {
            starsOpen[i].SetActive(i < countStars);
        }

        bestScoreText.text = info.bestScore.ToString();
        // -1 is the bestTime default in InfoLevels.GetLevelInfo and means no time has been
        // recorded.
        if (info.bestTime == -1)
        {
            bestTimeText.text = "-";
        }
        else
        {
            bestTimeText.text = GetTimeFormat(info.bestTime);
        }
    }

    public string GetTimeFormat(long timeSecond)
    {
        // Seconds become mm:ss with two-digit padding, so 125 becomes "02:05". Minutes above 99
        // print in full, so 6000 becomes "100:00".
        long min = timeSecond / 60;
        long second = timeSecond % 60;
        return (min < 10 ? "0" + min.ToString() : min.ToString()) + ":" + (second < 10 ? "0" + second.ToString() : second.ToString());
    }

    /// <summary>
    /// Старт уровня
    /// </summary>
    public void StartLevel()
    {
        // TakeLife changes nothing at zero lives, but the scene still loads after it.
        LifeController.instance.TakeLife();
        LoadingScene.type = LoadingScene.ESceneType.Game;
        SceneManager.LoadScene("Splash");
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }
}
