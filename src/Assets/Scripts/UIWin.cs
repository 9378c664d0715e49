/*
 * The win screen. UpdateView stores the star count and fills the texts. When the object is
 * enabled, two coroutines run side by side: one pops in the earned stars and the other fills the
 * slider. UpdateView has to run before the object is enabled, because OnEnable reads countStars at
 * that moment. NextLevel loads Splash with the main map scene as the target.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIWin : MonoBehaviour
{
    [SerializeField]
    private Text textTime    = null;
    [SerializeField]
    private Text recordTimeText   = null;
    [SerializeField]
    private Text textPoints  = null;
    [SerializeField]
    private Text textRecord  = null;
    [SerializeField]
    private Text textCoins   = null;

    [SerializeField]
    private Slider sliderStars = null;
    [SerializeField]
    private GameObject[] starsOpen = null;
    /// <summary>
    /// UpdateView sets this value and OnEnable reads it to size both animations.
    /// </summary>
    private int countStars = 0;

    [SerializeField]
    private GameObject buttonNext = null;

	void Start () {
		
	}
	
	void Update () {
		
	}

    private void OnEnable()
    {
        StartCoroutine(AnimationStars(countStars));
        StartCoroutine(AnimationSlider(countStars));
    }

    /// <summary>
    /// Обновление текста во view
    /// </summary>
    public void UpdateView(int countStars, string time, long recordTime, string moves, string points, string record, string countCoins)
    {
        this.countStars = countStars;

        textTime.text = time;
        // recordTime is in seconds and is shown as mm:ss by GetTimeFormat.
        recordTimeText.text = LanguageItem.instance.GetText(LanguageItem.ELanguageType.RecordTime) + " " + GetTimeFormat(recordTime);
        textPoints.text = points;
        textRecord.text = LanguageItem.instance.GetText(LanguageItem.ELanguageType.WinRecord) + " " + record;
        textCoins.text = "+" + countCoins;
    }

    public string GetTimeFormat(long timeSecond)
    {
        long min = timeSecond / 60;
        long second = timeSecond % 60;
        return (min < 10 ? "0" + min.ToString() : min.ToString()) + ":" + (second < 10 ? "0" + second.ToString() : second.ToString());
    }

    /// <summary>
    /// Выгрузить в инфу количество звезд
    /// </summary>
    private IEnumerator AnimationStars(int count)
    {
        float time = 0.5f;
        // Stars pop in one after another, each scaling from 0 to 1 over 0.5 s. Three stars take
        // 1.5 s in total.
        for(int i = 0; i < count; i++)
        {
            starsOpen[i].transform.localScale = Vector2.zero;
            starsOpen[i].SetActive(true);
            starsOpen[i].transform.DOScale(Vector3.one, time).SetEase(Ease.InOutBack);
            yield return new WaitForSeconds(time);
        }
    }

    private IEnumerator AnimationSlider(int count)
    {
        // The same mapping as StartView is used: 2 stars give 0.5, 3 give 1, and any other count
        // gives 0.
        float value = 0;
        value = count == 2 ? 0.5f : value;
        value = count == 3 ? 1f : value;
        // The slider rises 0.015 per frame, so reaching 1 takes about 67 frames. If it already
        // starts above the target, the loop is skipped.
        while (sliderStars.value < value)
        {
            sliderStars.value += 0.015f;
            yield return new WaitForEndOfFrame();
        }

        // The value then snaps to the exact target, removing any overshoot from the last step.
        sliderStars.value = value;
    }

    public void NextLevel()
    {
        LoadingScene.type = LoadingScene.ESceneType.Main;
        SceneManager.LoadScene("Splash");
    }
}
