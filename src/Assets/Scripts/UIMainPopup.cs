/*
 * A side menu panel that slides in when enabled and out when closed, with settings, restart and
 * exit buttons. isInput gates the buttons, so clicks are ignored once closing has begun. The popup
 * registers with EscapeController only after its slide-in finishes, and Escape runs the same close
 * as the close button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIMainPopup : MonoBehaviour, IEscape
{
    [SerializeField]
    private Image panelImage = null;
    [SerializeField]
    private RectTransform backgroundRect = null;
    [SerializeField]
    private Button closeButton = null;
    [SerializeField]
    private Button settingsButton = null;
    [SerializeField]
    private Button restartButton = null;
    [SerializeField]
    private Button rulesButton = null;
    [SerializeField]
    private Button exitButton = null;

	void Start () {
		
	}
	
	void Update () {
		
	}

    private bool isInput = true;

    private void OnEnable()
    {
        isInput = true;

        panelImage.DOFade(0.45f, 1f);
        // Registering on completion means Escape does nothing until the panel has finished sliding
        // in.
        backgroundRect.DOAnchorPosX(250f, 0.5f).SetEase(Ease.InOutExpo).OnComplete(()=> { EscapeController.instance.AddEscape(this); });
    }

    public void CloseClick()
    {
        isInput = false;

        // KillAll stops every running DOTween tween, not only this panel's, before the close
        // tweens start.
        DOTween.KillAll();
        panelImage.DOFade(0f, 1f);
        // The object is deactivated only after it slides out. The next OnEnable sets isInput back
        // to true.
        backgroundRect.DOAnchorPosX(-350f, 0.5f).SetEase(Ease.InOutExpo).OnComplete(() => { gameObject.SetActive(false); });
    }

    public void SettingsClick(GameObject obj)
    {
        if (isInput)
        {
            // This starts closing this popup and opens the given object at the same time.
            CloseClick();
            obj.SetActive(true);
        }
    }

    public void RestartClick()
    {
        if (isInput)
        {

            // An analytics event is sent first, then Splash with the Game type reloads the level.
            AdSDK.SendEvent("game.restart");

            LoadingScene.type = LoadingScene.ESceneType.Game;
            SceneManager.LoadScene("Splash");
        }
    }

    public void RulesClick()
    {
        if (isInput)
        {

        }
    }

    public void ExitClick()
    {
        if (isInput)
        {
            LoadingScene.type = LoadingScene.ESceneType.Main;
            SceneManager.LoadScene("Splash");
        }
    }

    public void ClosePopup()
    {
        CloseClick();
    }
}
