using System.Collections.Generic;

/// <summary>
/// Модель места для карт: стопка, карта берётся сверху
/// </summary>
public class PlaceModel<T>
{
    private Stack<T> cards = new Stack<T>();

    #region Методы для работы с моделью
    /// <summary>
    /// Положить карту наверх стопки
    /// </summary>
    public void AddCard(T card)
    {
        cards.Push(card);
    }

    /// <summary>
    /// Взять верхнюю карту (default, если стопка пуста)
    /// </summary>
    public T GetCard()
    {
        return cards.Count > 0 ? cards.Pop() : default(T);
    }

    /// <summary>
    /// Количество карт в стопке
    /// </summary>
    public int GetCount()
    {
        return cards.Count;
    }
    #endregion
}
