using System;
using UnityEngine;
using UnityEngine.UI;

public class LifeController : MonoBehaviour
{
    public static LifeController instance;

    private int countLifes;
    private const int maxCountLifes = 5;
    private int timeMinute = 20;

	void Awake ()
    {
		if(instance == null)
        {
            instance = this;

            countLifes = PlayerPrefs.GetInt("countLifes", maxCountLifes);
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
            long temp = Convert.ToInt64(PlayerPrefs.GetString("timeLifeLast"));
            long newTime = DateTime.Now.Ticks;

            long deltatime = newTime - temp;
            int minutes = (int)TimeSpan.FromTicks(deltatime).TotalSeconds;


            if (minutes > 0)
            {
                int posMin = timeMinute - 1 - (minutes / 60);
                int posSec = 59 - (minutes % 60);
                string result = (posMin < 10 ? "0" + posMin.ToString() : posMin.ToString()) + ":" + (posSec < 10 ? "0" + posSec.ToString() : posSec.ToString());
                if (LifeView.instance != null)
                {
                    LifeView.instance.UpdateTextLifes(result);
                }

                if (minutes >= timeMinute * 60 - 1)
                {
                    AddLifes();
                }
            }
            else
            {
                AddLifes();
            }

        }
    }

    /// <summary>
    /// Пополнить запас жизней
    /// </summary>
    public void AddLifes()
    {
        long temp = Convert.ToInt64(PlayerPrefs.GetString("timeLifeLast", "0"));
        long newTime = DateTime.Now.Ticks;
        long deltatime = newTime - temp;

        if(deltatime > 0)
        {
            Debug.Log((int)TimeSpan.FromTicks(newTime - temp).TotalSeconds);
            int minutes = (int)(TimeSpan.FromTicks(newTime - temp).TotalSeconds + 1) / (timeMinute * 60);
            if (minutes > 0)
            {
                int n = minutes > maxCountLifes - countLifes ? maxCountLifes - countLifes : minutes;
                countLifes = countLifes + n;
                PlayerPrefs.SetInt("countLifes", countLifes);
                PlayerPrefs.SetString("timeLifeLast", DateTime.Now.Ticks.ToString());
                if(LifeView.instance != null)
                {
                    LifeView.instance.UpdateImagesLifes();
                }
            }
        }
        else
        {
            countLifes = 0;
            PlayerPrefs.SetInt("countLifes", 0);
            PlayerPrefs.SetString("timeLifeLast", DateTime.Now.Ticks.ToString());
        }

        if (LifeView.instance != null)
        {
            LifeView.instance.UpdateTextLifes(string.Empty);
        }
        if (LifeView.instance != null)
        {
            LifeView.instance.UpdateImagesLifes();
        }
    }

}
