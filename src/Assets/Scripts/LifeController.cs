/*
 * Keeps a count of lives, up to five, stored in PlayerPrefs as "countLifes" together with a tick
 * timestamp "timeLifeLast". TakeLife lowers the count, and it starts the refill timer only when
 * the count was full. Update calls CheckTimeRefreshLife every frame; that method shows a countdown
 * through LifeView and calls AddLifes once a period has passed. AddLifes turns whole elapsed
 * periods into lives, capped at the maximum, and resets the timestamp. The first instance to wake
 * becomes the static instance, and any later one destroys its own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LifeController : MonoBehaviour
{
    public static LifeController instance;

    private int countLifes;
    private const int maxCountLifes = 5;
    /// <summary>
    /// Length of one refill period in minutes. The countdown and AddLifes both use timeMinute * 60
    /// seconds.
    /// </summary>
    private int timeMinute = 20;

	void Awake ()
    {
		if(instance == null)
        {
            instance = this;

            countLifes = PlayerPrefs.GetInt("countLifes", maxCountLifes);
            // Adds any lives earned while the game was closed.
            AddLifes();
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
	
	void Start ()
    {
		
	}
	
	void Update ()
    {
        CheckTimeRefreshLife();

    }

    /// <summary>
    /// Взять кол-во оставшихся жизней
    /// </summary>
    public int GetCountLifes()
    {
        return countLifes;
    }

    /// <summary>
    /// Отнять жизнь
    /// </summary>
    public void TakeLife()
    {
        int count = GetCountLifes();
        if (count > 0)
        {
            // The timestamp is written only when dropping from full. Below full, the running timer
            // is kept, so taking a second life does not restart it.
            if(count == maxCountLifes)
            {
                PlayerPrefs.SetString("timeLifeLast", DateTime.Now.Ticks.ToString());
            }
            count--;
            countLifes = count;
            PlayerPrefs.SetInt("countLifes", count);
            if (LifeView.instance != null)
            {
                LifeView.instance.UpdateImagesLifes();
            }
        }
    }

    /// <summary>
    /// Проверка на обновление жизни
    /// </summary>
    public void CheckTimeRefreshLife()
    {
        if (countLifes < maxCountLifes)
        {
            long timeLast = Convert.ToInt64(PlayerPrefs.GetString("timeLifeLast"));
            long newTime = DateTime.Now.Ticks;

            long deltatime = newTime - timeLast;
            int seconds = (int)TimeSpan.FromTicks(deltatime).TotalSeconds;


            if (seconds > 0)
            {
                // Worked countdown: 90 seconds elapsed with 20 minutes gives leftMin 20-1-1 = 18
                // and leftSec 59-30 = 29, shown as "18:29".
                int leftMin = timeMinute - 1 - (seconds / 60);
                int leftSec = 59 - (seconds % 60);
                string result = (leftMin < 10 ? "0" + leftMin.ToString() : leftMin.ToString()) + ":" + (leftSec < 10 ? "0" + leftSec.ToString() : leftSec.ToString());
                if (LifeView.instance != null)
                {
                    LifeView.instance.UpdateTextLifes(result);
                }

                // With 20 minutes this fires at 1199 seconds, one second before the full period,
                // which matches the +1 in AddLifes.
                if (seconds >= timeMinute * 60 - 1)
                {
                    AddLifes();
                }
            }
            else
            {
                // Zero or negative elapsed time goes to AddLifes, which sets the count to 0 in
                // that case.
                AddLifes();
            }

        }
    }

    /// <summary>
    /// Пополнить запас жизней
    /// </summary>
    public void AddLifes()
    {
        long timeLast = Convert.ToInt64(PlayerPrefs.GetString("timeLifeLast", "0"));
        long newTime = DateTime.Now.Ticks;
        long deltatime = newTime - timeLast;

        if(deltatime > 0)
        {
            Debug.Log((int)TimeSpan.FromTicks(newTime - timeLast).TotalSeconds);
            // This counts whole periods after adding one second. 1199 s gives (1199+1)/1200 = 1
            // period, and 3000 s gives 3001/1200 = 2.
            int periods = (int)(TimeSpan.FromTicks(newTime - timeLast).TotalSeconds + 1) / (timeMinute * 60);
            if (periods > 0)
            {
                // The gain is capped so lives never pass the maximum. With 3 lives and 4 periods,
                // 2 are added.
                int countAdd = periods > maxCountLifes - countLifes ? maxCountLifes - countLifes : periods;
                countLifes = countLifes + countAdd;
                PlayerPrefs.SetInt("countLifes", countLifes);
                // The timestamp resets to now, so any partial period left over is dropped.
                PlayerPrefs.SetString("timeLifeLast", DateTime.Now.Ticks.ToString());
                if(LifeView.instance != null)
                {
                    LifeView.instance.UpdateImagesLifes();
                }
            }
        }
        else
        {
            // A stored timestamp at or after the current time sets lives to 0 and restarts the
            // timer.
            countLifes = 0;
            PlayerPrefs.SetInt("countLifes", 0);
            PlayerPrefs.SetString("timeLifeLast", DateTime.Now.Ticks.ToString());
        }

        if (LifeView.instance != null)
        {
            // The countdown text is cleared after every call, including when no life was added.
            LifeView.instance.UpdateTextLifes(string.Empty);
        }
        if (LifeView.instance != null)
        {
            LifeView.instance.UpdateImagesLifes();
        }
    }

}
