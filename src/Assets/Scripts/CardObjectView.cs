using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Вью карты на префабе карты: спрайт, перемещение, перетаскивание
/// </summary>
public class CardObjectView : MonoBehaviour
{
    /// <summary>
    /// Место для карты: контроллер места и объект места
    /// </summary>
    public struct PlaceCard
    {
        public IContollers controller;
        public GameObject obj;

        public PlaceCard(IContollers controller, GameObject obj)
        {
            this.controller = controller;
            this.obj = obj;
        }
    }

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    private CardModel _cardModel;

    //Карта улетает при победе (её двигает Rigidbody2D)
    public bool isWin;

    #region Перемещение
    //Скорость перемещения на своё место, единиц в секунду
    private float speedMove = 45f;

    //Место карты в стопке (локальная позиция)
    private Vector2 placePosition;
    private bool isMovingToPlace;

    //Перетаскивание
    private bool isDragging;
    private Vector2 grabOffset;

    //Место, откуда карту взяли, и места, в которые она вошла
    private PlaceCard startPlace;
    private bool isStartPlace;
    private List<PlaceCard> places = new List<PlaceCard>();
    #endregion

    #region События
    public delegate void MovesDelegate();
    public event MovesDelegate OnMovesUpdate;

    public delegate void AddCount(int count);
    public event AddCount OnAddPoints;
    #endregion

    #region Свойства
    public CardModel cardModel
    {
        get { return _cardModel; }
    }
    #endregion

    private void Update()
    {
        if (isWin) return;

        if (isDragging)
        {
            Vector2 pointer = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 position = pointer + grabOffset;
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            return;
        }

        if (isMovingToPlace)
        {
            Vector2 current = transform.localPosition;
            Vector2 next = Vector2.MoveTowards(current, placePosition, speedMove * Time.deltaTime);
            transform.localPosition = new Vector3(next.x, next.y, transform.localPosition.z);
            if (next == placePosition)
            {
                isMovingToPlace = false;
            }
        }
    }

    #region Модель и спрайт
    public CardModel GetCardModel()
    {
        return _cardModel;
    }

    /// <summary>
    /// Показать карту в указанной мировой позиции, открытой или закрытой, и включить объект
    /// </summary>
    public void SetObject(CardModel model, Vector2 position, bool isOpen)
    {
        _cardModel = model;
        _cardModel.isOpen = isOpen;
        isDragging = false;
        isMovingToPlace = false;
        transform.position = new Vector3(position.x, position.y, 0);
        placePosition = transform.localPosition;
        UpdateSprite();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Показать на этом месте другую карту (открыта она или нет - по модели)
    /// </summary>
    public void SetObject(CardModel model)
    {
        _cardModel = model;
        UpdateSprite();
    }

    public void SetSortingOrder(string layer, int order = 0)
    {
        spriteRenderer.sortingLayerName = layer;
        spriteRenderer.sortingOrder = order;
    }

    /// <summary>
    /// Открыть карту (очки за открытие)
    /// </summary>
    public void OpenCard()
    {
        _cardModel.isOpen = true;
        UpdateSprite();
        if (OnAddPoints != null) OnAddPoints.Invoke(InfoLevels.GetPoints(InfoLevels.ETypePoints.OpenCard));
    }

    /// <summary>
    /// Закрыть карту (ход назад: очки за открытие забираются)
    /// </summary>
    public void CloseCard()
    {
        _cardModel.isOpen = false;
        UpdateSprite();
        if (OnAddPoints != null) OnAddPoints.Invoke(-InfoLevels.GetPoints(InfoLevels.ETypePoints.OpenCard));
    }

    private void UpdateSprite()
    {
        spriteRenderer.sprite = _cardModel.isOpen
            ? ResourcesController.instance.GetSpriteCard(_cardModel)
            : ResourcesController.instance.cardShirtSprite;
    }
    #endregion

    #region Позиция в стопке
    /// <summary>
    /// Запомнить место карты в стопке и плавно переместиться туда
    /// </summary>
    public void MoveToPosition(Vector2 localPos)
    {
        placePosition = localPos;
        isMovingToPlace = true;
    }

    /// <summary>
    /// Сразу поставить карту на её место в стопке
    /// </summary>
    public void UpdatePosition()
    {
        transform.localPosition = new Vector3(placePosition.x, placePosition.y, 0);
        isMovingToPlace = false;
    }
    #endregion

    #region Перетаскивание
    /// <summary>
    /// Начать перетаскивание за касанием
    /// </summary>
    public void OpenAnimationMoving(Vector2 pointerWorld)
    {
        isMovingToPlace = false;
        isDragging = true;
        grabOffset = (Vector2)transform.position - pointerWorld;
        ClearPlaces();
        SoundsController.instance.PlaySound(SoundsController.ESoundType.CardTake);
    }

    /// <summary>
    /// Первое место после начала перетаскивания - откуда карту взяли, остальные - куда она вошла
    /// </summary>
    public void AddPlace(PlaceCard place)
    {
        if (!isStartPlace)
        {
            startPlace = place;
            isStartPlace = true;
        }
        else
        {
            places.Add(place);
        }
    }

    /// <summary>
    /// Карта вышла из места
    /// </summary>
    public void RemovePlace(PlaceCard place)
    {
        places.RemoveAll(p => p.obj == place.obj);
    }

    public void ClearPlaces()
    {
        places.Clear();
        startPlace = default(PlaceCard);
        isStartPlace = false;
    }

    /// <summary>
    /// Закончить перетаскивание: отдать карту последнему месту, которое её принимает, иначе вернуть обратно
    /// </summary>
    public void CloseAnimationMoving()
    {
        isDragging = false;

        PlaceCard start = startPlace;
        PlaceCard target = default(PlaceCard);
        bool isFound = false;

        for (int i = places.Count - 1; i >= 0; i--)
        {
            PlaceCard place = places[i];
            if (place.controller == null || place.obj == null) continue;
            if (place.obj == start.obj) continue;
            if (place.controller.isApply(this, place.obj))
            {
                target = place;
                isFound = true;
                break;
            }
        }

        if (isFound)
        {
            int points = start.controller != null ? GetPointsMove(start.controller.GetPlace(), target.controller.GetPlace()) : 0;
            if (points != 0 && OnAddPoints != null) OnAddPoints.Invoke(points);

            target.controller.ApplyObject(this, start, target);

            if (OnMovesUpdate != null) OnMovesUpdate.Invoke();
        }
        else if (start.controller != null)
        {
            start.controller.ApplyObject(this, default(PlaceCard), start);
        }

        SoundsController.instance.PlaySound(SoundsController.ESoundType.CardPut);
    }

    /// <summary>
    /// Очки за перемещение карты с места одного типа на место другого
    /// </summary>
    private int GetPointsMove(BackMoveController.ETypeBackMove from, BackMoveController.ETypeBackMove to)
    {
        if (from == BackMoveController.ETypeBackMove.Deck && to == BackMoveController.ETypeBackMove.Base)
            return InfoLevels.GetPoints(InfoLevels.ETypePoints.DeckToBase);
        if (from == BackMoveController.ETypeBackMove.Deck && to == BackMoveController.ETypeBackMove.A)
            return InfoLevels.GetPoints(InfoLevels.ETypePoints.DeckToA);
        if (from == BackMoveController.ETypeBackMove.Base && to == BackMoveController.ETypeBackMove.A)
            return InfoLevels.GetPoints(InfoLevels.ETypePoints.BaseToA);
        if (from == BackMoveController.ETypeBackMove.A && to == BackMoveController.ETypeBackMove.Base)
            return InfoLevels.GetPoints(InfoLevels.ETypePoints.AToBase);
        return 0;
    }
    #endregion
}
