/*
 * Singleton that maps each ELanguageType to a fixed English interface string, with no choice of
 * language. Any later copy destroys its own object.
 */
using UnityEngine;

/// <summary>
/// Тексты интерфейса
/// </summary>
public class LanguageItem : MonoBehaviour
{
    public static LanguageItem instance;

    public enum ELanguageType
    {
        Level,
        RecordTime,
        WinRecord,
        NoMoves,
        Shuffling
    }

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

    #region Методы
    /// <summary>
    /// Текст для указанного типа
    /// </summary>
    public string GetText(ELanguageType type)
    {
        switch (type)
        {
            case ELanguageType.Level:
                return "Level";
            case ELanguageType.RecordTime:
                return "Record time";
            case ELanguageType.WinRecord:
                return "Record";
            case ELanguageType.NoMoves:
                return "No moves";
            case ELanguageType.Shuffling:
                return "Shuffling";
        }
        // Reached only by a value outside the five members, for example a cast integer, which
        // gives an empty string.
        return string.Empty;
    }
    #endregion
}
