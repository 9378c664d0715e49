/*
 * Keeps closable popups in the order they were added. On each Escape press it closes the newest
 * one that is still alive and active, dropping stale entries on the way. One press closes at most
 * one popup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Контроллер кнопки "назад": закрывает последний открытый попап
/// </summary>
public class EscapeController : MonoBehaviour
{
    public static EscapeController instance;

    private List<IEscape> escapes = new List<IEscape>();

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

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            while (escapes.Count > 0)
            {
                IEscape escape = escapes[escapes.Count - 1];
                escapes.RemoveAt(escapes.Count - 1);

                //Уничтоженные и скрытые попапы пропускаем
                MonoBehaviour behaviour = escape as MonoBehaviour;
                // A destroyed Unity object compares equal to null even while the reference is set.
                // Entries that are not MonoBehaviours are never skipped.
                if (escape is MonoBehaviour && (behaviour == null || !behaviour.gameObject.activeInHierarchy))
                {
                    continue;
                }

                escape.ClosePopup();
                break;
            }
        }
    }

    #region Методы
    /// <summary>
    /// Добавить попап наверх очереди закрытия
    /// </summary>
    public void AddEscape(IEscape escape)
    {
        // Removing first moves a popup added twice to the top instead of listing it twice.
        escapes.Remove(escape);
        escapes.Add(escape);
    }
    #endregion
}
