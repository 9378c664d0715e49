/*
 * Singleton label that shows the coin count saved in PlayerPrefs. It is filled once in Start and
 * again whenever other code calls UpdateMoney.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Вью монет игрока
/// </summary>
public class UIMoney : MonoBehaviour
{
    public static UIMoney instance;

    [SerializeField]
    private Text coinsText;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    private void Start()
    {
        UpdateMoney();
    }

    #region Методы
    /// <summary>
    /// Обновить текст монет из PlayerPrefs
    /// </summary>
    public void UpdateMoney()
    {
        // A missing coins key reads as 0.
        coinsText.text = PlayerPrefs.GetInt("coins").ToString();
    }
    #endregion
}
