/*
 * Runs the level map scene. Awake claims the static instance, and on the first run of each
 * application version it seeds PlayerPrefs: level 1 open, 50 coins, last and max open level set to
 * 1, and the life timestamp. Start switches the music to the main theme and walks every level view
 * of all maps and sub-maps in order, numbering them from 1 and setting open state and stars from
 * saved info. It also scrolls the list so the last opened level is in view. The static numberLevel
 * carries the chosen level to StartView, and ClosePopup, registered with EscapeController, quits
 * the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour, IEscape
{
    public static MapController instance;

    /// <summary>
    /// LevelView.OnClickButton writes this value and StartView reads it.
    /// </summary>
    public static int numberLevel = 1;

    [System.Serializable]
    public class Map
    {
        public MapView[] subMaps;

        public List<LevelView> levelView = new List<LevelView>();
    }

    public Map[] maps;
    [SerializeField]
    private GameObject startView = null;

    [SerializeField]
    private ScrollRect _scrollRect = null;
    [SerializeField]
    private RectTransform _canvas = null;

	void Awake()
    {
        if (instance == null)
        {
            instance = this;

            // The key includes Application.version, so this seeding block runs again whenever the
            // version string changes.
            if (PlayerPrefs.GetInt("isFirstStart_" + Application.version) == 0)
            {
                InfoLevels.LevelInfo obj = new InfoLevels.LevelInfo(0, true, 0, -1);

                InfoLevels.SetLevelInfo(obj, 1);

                PlayerPrefs.SetInt("coins", 50);
                PlayerPrefs.SetInt("BaseWorld_LastOpenLevel", 1);
                PlayerPrefs.SetInt("BaseWorld_MaxOpenLevel", 1);
                PlayerPrefs.SetInt("isFirstStart_" + Application.version, 1);
                PlayerPrefs.SetString("timeLifeLast", DateTime.Now.Ticks.ToString());
            }
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
	
	void Start ()
    {
        int lastOpenLevel = PlayerPrefs.GetInt("BaseWorld_LastOpenLevel");

        SoundsController.instance.StopMusic(SoundsController.EMusicType.Game);
        SoundsController.instance.PlayMusic(SoundsController.EMusicType.Main);

        // This local counter hides the static field. Levels are numbered in the order maps,
        // subMaps and levelViews are walked, so reordering them changes which saved info each view
        // shows.
        int numberLevel = 1;
        foreach (Map map in maps)
        {
            foreach (MapView subMap in map.subMaps)
            {
                foreach (LevelView level in subMap.levelViews)
                {
                    if (numberLevel == lastOpenLevel)
                    {
                        level.AnimationMarkerHeart();
                        // Only the view whose number equals the last open level gets the marker
                        // animation and the scroll coroutine.
                        StartCoroutine(ShowInTabControl(level.transform));
                    }

                    InfoLevels.LevelInfo info = InfoLevels.GetLevelInfo(numberLevel);

                    // Levels above the max open level are disabled and show zero stars, whatever
                    // their saved info holds.
                    level.SwitchStateOpen(numberLevel <= PlayerPrefs.GetInt("BaseWorld_MaxOpenLevel"),
                        numberLevel <= PlayerPrefs.GetInt("BaseWorld_MaxOpenLevel") ? info.countStars : 0);
                    level.numberLevel = numberLevel;
                    level.name = "Level_" + numberLevel;

                    numberLevel++;
                }
            }
        }

        EscapeController.instance.AddEscape(this);
    }

    private IEnumerator ShowInTabControl(Transform tr)
    {
        // The method waits until the end of the frame, so layout has placed the views before their
        // positions are read.
        yield return new WaitForEndOfFrame();

        // The layout components are turned off so they do not override the content position set
        // below. They are turned back on one frame later.
        _scrollRect.content.GetComponent<HorizontalLayoutGroup>().enabled = false;
        _scrollRect.content.GetComponent<ContentSizeFitter>().enabled = false;

        RectTransform parent = tr.parent.GetComponent<RectTransform>();
        float xParent = parent.anchoredPosition.x;
        RectTransform parentparent = parent.parent.GetComponent<RectTransform>();
        float xParentParent = parentparent.anchoredPosition.x;

        float width = Screen.width * _canvas.localScale.x / 2.0f;
        // The target x is the parent's x plus the grandparent's x, and the content is shifted so
        // that point sits at half the scaled screen width. For example, parent 300, grandparent
        // 1200 and width 540 give content x = -1500 + 540 = -960.
        _scrollRect.content.anchoredPosition = new Vector2(-xParent - xParentParent + width, _scrollRect.content.anchoredPosition.y);

        // The position is clamped so the content's left edge never moves right of 0.
        if (_scrollRect.content.anchoredPosition.x > 0)
        {
            _scrollRect.content.anchoredPosition = new Vector2(0, _scrollRect.content.anchoredPosition.y);
        }

        float widthCanvas = _canvas.sizeDelta.x;
        float widthContent = _scrollRect.content.sizeDelta.x;
        // This is the lowest allowed x, where the content's right end meets the canvas. A
        // 1080-wide canvas with 4000-wide content gives -2920.
        float maxScroll = widthCanvas - widthContent;
        if(_scrollRect.content.anchoredPosition.x < maxScroll)
        {
            _scrollRect.content.anchoredPosition = new Vector2(maxScroll, _scrollRect.content.anchoredPosition.y);
        }

        yield return new WaitForEndOfFrame();

        _scrollRect.content.GetComponent<HorizontalLayoutGroup>().enabled = true;
        _scrollRect.content.GetComponent<ContentSizeFitter>().enabled = true;
    }

    void Update ()
    {
		
	}

    /// <summary>
    /// Открыть вью старта уровня
    /// </summary>
    public void OpenStartView()
    {
        startView.SetActive(true);
    }

    public void ClosePopup()
    {
        Application.Quit();
    }
}
