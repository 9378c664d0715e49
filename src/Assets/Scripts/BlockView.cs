using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Панель, блокирующая нажатия на время подсказки или перемешивания
/// </summary>
public class BlockView : MonoBehaviour
{
    [SerializeField]
    private Text text;

    //Номер последнего вызова EndBlocking: скрывает панель только последний
    private int blockingNumber;

    #region Методы
    /// <summary>
    /// Показать текст и скрыть панель через seconds секунд
    /// </summary>
    public void EndBlocking(string text, float seconds)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        this.text.text = text;
        blockingNumber++;
        StartCoroutine(WaitEndBlocking(blockingNumber, seconds));
    }

    private IEnumerator WaitEndBlocking(int number, float seconds)
    {
        yield return new WaitForSeconds(seconds);

        if (number == blockingNumber)
        {
            text.text = string.Empty;
            gameObject.SetActive(false);
        }
    }
    #endregion
}
