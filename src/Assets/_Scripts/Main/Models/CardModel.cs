/*
 * Stores one playing card as a rank, a suit and a face-up flag, and Unity can serialize it. The
 * rank and suit are fixed by the constructor, and only the face-up state can change later.
 */
using UnityEngine;

/// <summary>
/// Модель карты
/// </summary>
[System.Serializable]
public class CardModel
{
    /// <summary>
    /// Ordinals start at 0 for the ace, so number_10 has ordinal 9 and the king has 12.
    /// </summary>
    public enum ECardNumer
    {
        number_A,
        number_2,
        number_3,
        number_4,
        number_5,
        number_6,
        number_7,
        number_8,
        number_9,
        number_10,
        number_J,
        number_Q,
        number_K
    }
    public enum ECardType
    {
        Hearts,
        Diamonds,
        Clubs,
        Spades
    }

    [SerializeField]
    private ECardNumer _number;

    [SerializeField]
    private ECardType _type;

    [SerializeField]
    private bool _isOpen;
    
    public CardModel(ECardNumer number, ECardType type, bool isOpen)
    {
        _number = number;
        _type = type;
        _isOpen = isOpen;
    }

    #region Свойства
    public ECardNumer number
    {
        get { return _number; }
    }

    public ECardType type
    {
        get { return _type; }
    }

    /// <summary>
    /// This is the only setter, which lets code turn a card face up or face down.
    /// </summary>
    public bool isOpen
    {
        get { return _isOpen; }
        set { _isOpen = value; }
    }
    #endregion
}
