using UnityEngine;

public class RateUsController : MonoBehaviour
{
    [SerializeField]
    private GameObject rateUsObj;

    private int countWins = 1;

    // Use this for initialization
    private void Start()
    {
        if (PlayerPrefs.GetInt("isRateUs") == 0 && PlayerPrefs.GetInt("countWinGames") >= countWins)
        {
            PlayerPrefs.SetInt("countWinGames", 0);
            rateUsObj.SetActive(true);
        }
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
