/*
 * A clickable level button on the map: it sets its own interactable state and star images from
 * outside calls, opens the level start view when lives remain, and can pulse a marker image.
 * MapController assigns numberLevel and calls SwitchStateOpen and AnimationMarkerHeart during its
 * Start, and OnClickButton passes numberLevel back through the static MapController.numberLevel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelView : MonoBehaviour
{
    public MapView.EMapType typeMap;
    public int numberLevel;
    [SerializeField]
    private Image[] starsImage = null;
    [SerializeField]
    private Button button = null;

    [SerializeField]
    private Image marker = null;

	void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    /// <summary>
    /// Переключить состояние накнопки на открытую/закрытую;
    /// </summary>
    public void SwitchStateOpen(bool state, int countStars)
    {
        button.interactable = state;
        for(int i = 0; i < starsImage.Length; i++)
        {
            // The first countStars images are shown. With three images and countStars 2, indexes 0
            // and 1 are enabled, and a count of 0 hides them all.
            starsImage[i].enabled = i < countStars;
        }
    }

    public void OnClickButton()
    {
        // A click with no lives left does nothing.
        if(LifeController.instance.GetCountLifes() > 0)
        {
            MapController.numberLevel = numberLevel;
            MapController.instance.OpenStartView();
        }
    }

    public void AnimationMarkerHeart()
    {
        // When the last and max open levels are equal, the marker fades in over 2 seconds before
        // pulsing. Otherwise it pulses at once.
        if(PlayerPrefs.GetInt("BaseWorld_LastOpenLevel") == PlayerPrefs.GetInt("BaseWorld_MaxOpenLevel"))
        {
            Showing();
        }
        else
        {
            Heart();
        }
        
    }

    private void Showing()
    {
        marker.color = new Color(1, 1, 1, 0f);
        marker.DOFade(1f, 2f).OnComplete(()=> { Heart(); });
    }

    private void Heart()
    {
        marker.transform.localScale = Vector2.one;
        // The marker scales up for 0.5 s, back for 0.5 s, then calls Heart again, so the pulse
        // repeats with no built-in stop.
        marker.transform.DOScale(new Vector3(1.25f, 1.25f, 1f), 0.5f).OnComplete(()=> { marker.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).OnComplete(() => { Heart(); }); });
    }
}
