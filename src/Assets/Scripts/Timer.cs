using UnityEngine;

/// <summary>
/// Таймер уровня
/// </summary>
public class Timer : MonoBehaviour
{
    private bool isPlaying;
    private float time;

    #region События
    public delegate void TimeDelegate(Timer timer);
    public event TimeDelegate OnTimeSecondUpdate;
    #endregion

    private void Update()
    {
        if (!isPlaying) return;

        long lastSecond = GetTime();
        time += Time.deltaTime;
        if (GetTime() != lastSecond)
        {
            if (OnTimeSecondUpdate != null) OnTimeSecondUpdate.Invoke(this);
        }
    }

    #region Методы
    /// <summary>
    /// Запустить таймер
    /// </summary>
    public void Play()
    {
        isPlaying = true;
    }

    /// <summary>
    /// Остановить таймер
    /// </summary>
    public void Pause()
    {
        isPlaying = false;
    }

    /// <summary>
    /// Время игры в целых секундах
    /// </summary>
    public long GetTime()
    {
        return (long)time;
    }

    /// <summary>
    /// Время игры в формате "mm:ss"
    /// </summary>
    public string GetTimeFormat()
    {
        long timeSecond = GetTime();
        long min = timeSecond / 60;
        long second = timeSecond % 60;
        return (min < 10 ? "0" + min.ToString() : min.ToString()) + ":" + (second < 10 ? "0" + second.ToString() : second.ToString());
    }
    #endregion
}
