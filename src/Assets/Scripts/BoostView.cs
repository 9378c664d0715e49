using UnityEngine;

/// <summary>
/// Вью бустеров: подсказка, перемешивание, ход назад
/// </summary>
public class BoostView : MonoBehaviour
{
    #region События
    public delegate void ClickDelegate();
    public event ClickDelegate OnHelpClick;
    public event ClickDelegate OnShuffleClick;
    public event ClickDelegate OnBackMoveClick;
    #endregion

    #region Обработчики кнопок
    /// <summary>
    /// Кнопка подсказки
    /// </summary>
    public void HelpClick()
    {
        if (OnHelpClick != null) OnHelpClick.Invoke();
    }

    /// <summary>
    /// Кнопка перемешивания
    /// </summary>
    public void ShuffleClick()
    {
        if (OnShuffleClick != null) OnShuffleClick.Invoke();
    }

    /// <summary>
    /// Кнопка хода назад
    /// </summary>
    public void BackMoveClick()
    {
        if (OnBackMoveClick != null) OnBackMoveClick.Invoke();
    }
    #endregion
}
