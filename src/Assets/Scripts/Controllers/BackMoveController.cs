/*
 * Keeps the player's moves as records on a stack and undoes the latest one by calling the matching
 * back method on the base place, A place or deck controller. AddBackMove pushes each move as it is
 * made, BackMove pops one at a time, and ResetBackMove forgets them all. A CloseCard record sits
 * above the move that opened that card, so one undo closes the card and then also undoes that
 * move.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Контроллер ходов назад: хранит сделанные ходы и отменяет последний
/// </summary>
public class BackMoveController : MonoBehaviour
{
    // instance
    public static BackMoveController instance;

    /// <summary>
    /// Тип места хода
    /// </summary>
    public enum ETypeBackMove
    {
        Base,
        A,
        Deck,
        Other,
        CloseCard
    }

    /// <summary>
    /// Запись о ходе: куда, откуда, номера мест и номер карты в стопке
    /// </summary>
    private struct BackMoveRecord
    {
        public ETypeBackMove to;
        public ETypeBackMove from;
        public int numberTo;
        public int numberFrom;
        /// <summary>
        /// Position of the card in its stack; only the base-to-base undo passes it on.
        /// </summary>
        public int numberCard;

        /// <summary>
        /// Destination comes first, then source, in the same order as AddBackMove, so callers must
        /// keep that order.
        /// </summary>
        public BackMoveRecord(ETypeBackMove to, ETypeBackMove from, int numberTo, int numberFrom, int numberCard)
        {
            this.to = to;
            this.from = from;
            this.numberTo = numberTo;
            this.numberFrom = numberFrom;
            this.numberCard = numberCard;
        }
    }

    /// <summary>
    /// Last in, first out: BackMove always takes the most recent record.
    /// </summary>
    private Stack<BackMoveRecord> backMoves = new Stack<BackMoveRecord>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second controller destroys its own object, so instance keeps pointing at the first
            // one.
            DestroyImmediate(gameObject);
        }
    }

    #region Методы
    /// <summary>
    /// Запомнить ход
    /// </summary>
    public void AddBackMove(ETypeBackMove to, ETypeBackMove from, int numberTo, int numberFrom, int numberCard)
    {
        backMoves.Push(new BackMoveRecord(to, from, numberTo, numberFrom, numberCard));
    }

    /// <summary>
    /// Забыть все ходы
    /// </summary>
    public void ResetBackMove()
    {
        backMoves.Clear();
    }

    /// <summary>
    /// Отменить последний ход
    /// </summary>
    public void BackMove()
    {
        // An empty stack makes the call a no-op, which also ends the recursive call below.
        if (backMoves.Count == 0) return;

        BackMoveRecord record = backMoves.Pop();

        if (record.to == ETypeBackMove.CloseCard)
        {
            // Example: the stack holds a base-to-base move with a CloseCard above it. The pop
            // closes the card on base place numberTo, and the recursive call then pops and undoes
            // the move. If CloseCard is the only record, the recursive call finds the stack empty
            // and stops.
            BasePlaceController.instance.BackCloseCard(record.numberTo);
            // карту открыл ход, записанный под этой записью: отменяем и его
            BackMove();
            return;
        }

        // Pairs not listed here, such as to Base from Other, are still popped but undo nothing.
        switch (record.to)
        {
            case ETypeBackMove.Base:
                switch (record.from)
                {
                    case ETypeBackMove.Base:
                        BasePlaceController.instance.BackMoveBase(record.numberTo, record.numberFrom, record.numberCard);
                        break;
                    case ETypeBackMove.A:
                        BasePlaceController.instance.BackMoveA(record.numberTo, record.numberFrom);
                        break;
                    case ETypeBackMove.Deck:
                        BasePlaceController.instance.BackMoveToOther(record.numberTo);
                        break;
                }
                break;
            case ETypeBackMove.A:
                switch (record.from)
                {
                    case ETypeBackMove.Deck:
                        PlaceAController.instance.BackMoveToOther(record.numberTo);
                        break;
                    case ETypeBackMove.Base:
                        PlaceAController.instance.BackMoveToBase(record.numberTo, record.numberFrom);
                        break;
                    case ETypeBackMove.A:
                        PlaceAController.instance.BackMoveAA(record.numberTo, record.numberFrom);
                        break;
                }
                break;
            case ETypeBackMove.Other:
                if (record.from == ETypeBackMove.Deck)
                {
                    DeckController.instance.BackToDeck();
                }
                break;
            case ETypeBackMove.Deck:
                if (record.from == ETypeBackMove.Other)
                {
                    DeckController.instance.BackToOther();
                }
                break;
        }
    }
    #endregion
}
