using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Вью состояния игры: время, ходы, очки
/// </summary>
public class UIState : MonoBehaviour
{
    [SerializeField]
    private Text time;
    [SerializeField]
    private Text moves;
    [SerializeField]
    private Text points;

    #region Методы
    /// <summary>
    /// Обновить время ("00:00", если таймера нет)
    /// </summary>
    public void UpdateTime(Timer timer)
    {
        time.text = timer == null ? "00:00" : timer.GetTimeFormat();
    }

    /// <summary>
    /// Обновить количество ходов
    /// </summary>
    public void UpdateMoves(int count)
    {
        moves.text = count.ToString();
    }

    /// <summary>
    /// Обновить количество очков
    /// </summary>
    public void UpdatePoints(int count)
    {
        points.text = count.ToString();
    }
    #endregion
}
