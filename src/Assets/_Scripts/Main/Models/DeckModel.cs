/*
 * Holds the game deck as two piles, the undealt deck filled from the list in order and an
 * initially empty other pile, and hands itself to its view once both exist.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Модель игровой колоды
/// </summary>
public class DeckModel
{
    private DeckView view;

    private PlaceModel<CardModel> deckModel;

    private PlaceModel<CardModel> otherModel;
    
    public DeckModel(List<CardModel> cards, DeckView view)
    {
        deckModel = new PlaceModel<CardModel>();
        otherModel = new PlaceModel<CardModel>();
        foreach (CardModel card in cards)
        {
            deckModel.AddCard(card);
        }
        this.view = view;
        this.view.InitModel(this);
    }

    #region Свойства
    public int countDeckModel
    {
        get { return deckModel.GetCount(); }
    }

    public int countOtherModel
    {
        get { return otherModel.GetCount(); }
    }
    #endregion

    #region Методы для работы с моделями
    /// <summary>
    /// Reads the other pile's top card without removing it, or returns null when that pile is
    /// empty.
    /// </summary>
    public CardModel ShowUpOtherCard()
    {
        CardModel model = null;
        if (countOtherModel > 0)
        {
            model = otherModel.GetCard();
            otherModel.AddCard(model);
        }
        return model;
    }

    /// <summary>
    /// Removes and returns the deck's top card, or null when the deck is empty.
    /// </summary>
    public CardModel GetDeckCard()
    {
        return (deckModel.GetCount() > 0 ? deckModel.GetCard() : null);
    }

    public CardModel GetOtherCard()
    {
        return (otherModel.GetCount() > 0 ? otherModel.GetCard(): null);
    }

    public void AddDeckCard(CardModel card)
    {
        deckModel.AddCard(card);
    }

    public void AddOtherCard(CardModel card)
    {
        otherModel.AddCard(card);
    }

    public PlaceModel<CardModel> GetOtherModel()
    {
        return otherModel;
    }

    public PlaceModel<CardModel> GetDeckModel()
    {
        return deckModel;
    }
    #endregion
}
