/*
 * Manages four pile models that accept number_A on an empty pile and then only the next number of
 * the same suit, and keeps each model in step with a chain of card objects in which each card is
 * the first child of the one below it. Models and place hooks are built only when the resources
 * controller reports loading complete. Drops go through isApply and ApplyObject, which also
 * records an undo step with BackMoveController. The BackMove methods and ApplyBackObject move
 * cards back out of or into these piles and report point losses through OnAddPoints.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер мест карт A
/// </summary>
public class PlaceAController : MonoBehaviour, IContollers
{
    /// <summary>
    /// Set in Awake; a second copy destroys its own game object.
    /// </summary>
    public static PlaceAController instance;

    [SerializeField]
    private PlaceAView view;

    private PlaceModel<CardModel>[] modelsPlaces;
    private GameObject[] places;
    private CardObjectView.PlaceCard[] placesCardView;

    /// <summary>
    /// Number of pile models created; the places array comes from the view and is indexed with the
    /// same numbers.
    /// </summary>
    private int _countPlaces = 4;
    /// <summary>
    /// Collider height for a pile of one card; each card above the first adds offset to it.
    /// </summary>
    private float defaultColliderY = 3.47f;

    /// <summary>
    /// Vertical step between a card and the one it sits on, used both for card positions and for
    /// collider growth.
    /// </summary>
    private float offset;

    //Для перемещения
    private CardObjectView viewCard;

    public int countPlaces
    {
        get { return _countPlaces; }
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

    private void Start()
    {
        // Resource loading runs as a coroutine, so modelsPlaces and places stay null until
        // OnCompleteLoading fires.
        ResourcesController.instance.OnCompleteLoading += OnLoadingResources;
    }

    private void Update()
    {

    }

    private void OnLoadingResources()
    {
        modelsPlaces = new PlaceModel<CardModel>[_countPlaces];
        for (int i = 0; i < _countPlaces; i++)
        {
            modelsPlaces[i] = new PlaceModel<CardModel>();
        }

        // places and placesCardView are filled in the same loop and share indices, so a place's
        // position here is its number everywhere else.
        places = view.GetPlaces();
        int count = 0;
        placesCardView = new CardObjectView.PlaceCard[places.Length];
        foreach (var place in places)
        {
            ClickListener listener = place.GetComponent<ClickListener>();
            listener.OnMouseDownEvent += OnMouseDownPlace;
            listener.OnMouseUpEvent += OnMouseUpPlace;
            listener.OnTriggerEnterEvent += EnterInPlace;
            listener.OnTriggerExitEvent += ExitInPlace;
            
            // Pairs this controller with the place object so ApplyObject can later read
            // lastPlace.controller and currentPlace.obj.
            placesCardView[count] = new CardObjectView.PlaceCard(this, place);
            count++;
        }
    }

    private void OnMouseDownPlace(ClickListener obj)
    {
        Vector2 firstPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int number = GetNumberObjectPlace(obj.gameObject);
        // Index of the top card; -1 means the pile is empty and the press does nothing.
        int count = modelsPlaces[number].GetCount() - 1;
        if (count >= 0)
        {
            // Walks count+1 levels down the child chain to reach the top card: with 3 cards count
            // is 2, so the first GetChild gives the bottom card and two more give the third.
            Transform trObj = obj.transform.GetChild(0);
            for(int i = 0; i < count; i++)
            {
                trObj = trObj.GetChild(0);
            }

            // Removes exactly one card, the last added, since the model started with count + 1.
            while(modelsPlaces[number].GetCount() != count)
            {
                modelsPlaces[number].GetCard();
            }

            // Only the top card of a pile is detached and dragged.
            trObj.parent = null;
            viewCard = trObj.GetComponent<CardObjectView>();
            viewCard.OpenAnimationMoving(firstPos);
            // Registers this pile with the card as a place it is over; viewCard stays set until
            // OnMouseUpPlace clears it.
            viewCard.AddPlace(placesCardView[number]);
            viewCard.SetSortingOrder("Moving");

            
        }
    }

    private void OnMouseUpPlace(ClickListener obj)
    {
        if (viewCard != null)
        {
            // Ends the drag begun in OnMouseDownPlace; a release with nothing picked up is
            // ignored.
            viewCard.CloseAnimationMoving();
            viewCard = null;
        }
    }

    private void EnterInPlace(GameObject obj, GameObject triggerObj)
    {
        // The entering object must carry a CardObjectView; this place is added to that card's
        // places while they overlap.
        triggerObj.GetComponent<CardObjectView>().AddPlace(placesCardView[GetNumberObjectPlace(obj)]);
    }

    private void ExitInPlace(GameObject obj, GameObject triggerObj)
    {
        triggerObj.GetComponent<CardObjectView>().RemovePlace(placesCardView[GetNumberObjectPlace(obj)]);
    }


    /// <summary>
    /// Puts a card view, and any cards nested as its children, on top of the pile behind
    /// currentPlace, then records an undo step toward lastPlace.
    /// </summary>
    public void ApplyObject(CardObjectView view, CardObjectView.PlaceCard lastPlace, CardObjectView.PlaceCard currentPlace)
    {
        GameObject obj = currentPlace.obj;
        int number = GetNumberObjectPlace(obj);
        // Stays 0 when the card has no previous controller.
        int numberLast = 0;
        if(lastPlace.controller != null)
        {
            numberLast = lastPlace.controller.GetNumberObjectPlace(lastPlace.obj);
        }
        Debug.Log(lastPlace.obj);
        view.ClearPlaces();
        // The sorting order is the count before adding, so a card dropped on a pile of 2 gets
        // order 2 and draws above orders 0 and 1.
        view.SetSortingOrder("PlaceCard", modelsPlaces[number].GetCount());
        modelsPlaces[number].AddCard(view.GetCardModel());
        Transform trContainer = places[number].transform;
        // Finds the deepest transform, the current top card or the place itself when empty, as the
        // new parent.
        while(trContainer.childCount > 0)
        {
            trContainer = trContainer.GetChild(0);
        }
        view.transform.parent = trContainer;
        int lvlCard = modelsPlaces[number].GetCount() - 1;
        // Position is relative to the parent: the first card sits on the place at 0, every later
        // card one offset below the card under it.
        view.MoveToPosition(new Vector2(0, lvlCard > 0 ? -offset : 0));

        Transform tr = view.transform;

        // Cards nested under the dropped card are added to the model in chain order, so the model
        // count matches the chain depth.
        while(tr.childCount > 0)
        {
            tr = tr.GetChild(0);
            modelsPlaces[number].AddCard(tr.GetComponent<CardObjectView>().GetCardModel());
            tr.GetComponent<CardObjectView>().UpdatePosition();
        }

        BoxCollider2D collider = places[number].GetComponent<BoxCollider2D>();
        // Grows the collider downward over the fan: with lvlCard 2 the height is defaultColliderY
        // + 2 * offset and the centre moves down by offset, so the top edge stays fixed.
        collider.offset = new Vector2(0, -(offset / 2) * lvlCard);
        collider.size = new Vector2(collider.size.x, defaultColliderY + offset * lvlCard);

        // A card with no previous place object gets no undo record.
        if (lastPlace.obj != null)
        {
            // The undo record stores this pile's type and index and the previous controller's type
            // and index.
            BackMoveController.instance.AddBackMove(currentPlace.controller.GetPlace(), lastPlace.controller.GetPlace(), number, numberLast, 0);
        }
    }

    public bool isApply(CardObjectView view, GameObject objPlace)
    {
        // A card carrying other cards is refused; these piles take single cards only.
        if(view.transform.childCount > 0)
        {
            return false;
        }

        CardModel model = view.GetCardModel();
        CardModel modelPlace;
        int number = GetNumberObjectPlace(objPlace);
        // GetCard followed by AddCard reads the last added card and leaves the pile as it was.
        if(modelsPlaces[number].GetCount() > 0)
        {
            modelPlace = modelsPlaces[number].GetCard();
            modelsPlaces[number].AddCard(modelPlace);

            int number1 = (int)model.number;
            int type1 = (int)model.type;
            int number0 = (int)modelPlace.number;
            int type0 = (int)modelPlace.type;

            // Accepted only as the next number of the same type, for example a card whose number
            // casts to 5 on one casting to 4.
            return (number1 == number0 + 1 && type1 == type0);
        }

        // An empty pile accepts only number_A.
        return model.number == CardModel.ECardNumer.number_A;
    }

    public int GetNumberObjectPlace(GameObject obj)
    {
        // Linear search using Equals; an object not in places also returns 0, the same as the
        // first place.
        for (int i = 0; i < places.Length; i++)
        {
            if (places[i].Equals(obj))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Same rule as the other isApply, but on a model and index and without the check for cards on
    /// top.
    /// </summary>
    public bool isApply(CardModel model, int placeNumber)
    {
        CardModel modelPlace;
        if (modelsPlaces[placeNumber].GetCount() > 0)
        {
            modelPlace = modelsPlaces[placeNumber].GetCard();
            modelsPlaces[placeNumber].AddCard(modelPlace);
            
            int number1 = (int)model.number;
            int type1 = (int)model.type;
            int number0 = (int)modelPlace.number;
            int type0 = (int)modelPlace.type;

            return (number1 == number0 + 1 && type1 == type0);
        }

        return model.number == CardModel.ECardNumer.number_A;
    }

    /// <summary>
    /// Marks these piles as type A in undo records.
    /// </summary>
    public BackMoveController.ETypeBackMove GetPlace()
    {
        return BackMoveController.ETypeBackMove.A;
    }
    
    public int CountCardsInPlaces()
    {
        int count = 0;
        foreach (PlaceModel<CardModel> placeModel in modelsPlaces)
        {
            count += placeModel.GetCount();
        }
        return count;
    }

    /// <summary>
    /// Returns the live array, so changes made by callers affect these piles.
    /// </summary>
    public PlaceModel<CardModel>[] GetModels()
    {
        return modelsPlaces;
    }


    public Vector2 GetPosNumber(int numberPlace)
    {
        return places[numberPlace].transform.position;
    }

    /// <summary>
    /// pos counts steps down the chain: 1 gives the bottom card, the pile size gives the top, and 0
    /// reads the place object itself.
    /// </summary>
    public CardObjectView GetCardViewAtPos(int numberPlace, int pos)
    {
        Transform tr = places[numberPlace].transform;
        for(int i = 0; i < pos; i++)
        {
            tr = tr.GetChild(0);
        }
        return tr.GetComponent<CardObjectView>();
    }

    /// <summary>
    /// Returns the top card's transform, or the place itself when the pile is empty.
    /// </summary>
    public Transform GetTransformChild(int numberPlace)
    {
        Transform tr = places[numberPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }
        return tr;
    }

    /// <summary>
    /// Same placement steps as ApplyObject for a known index, with no undo record and no point
    /// change.
    /// </summary>
    public void ApplyBackObject(CardObjectView view, int numberPlace)
    {
        view.ClearPlaces();
        view.SetSortingOrder("PlaceCard", modelsPlaces[numberPlace].GetCount());
        modelsPlaces[numberPlace].AddCard(view.GetCardModel());
        Transform trContainer = places[numberPlace].transform;
        while (trContainer.childCount > 0)
        {
            trContainer = trContainer.GetChild(0);
        }
        view.transform.parent = trContainer;
        int lvlCard = modelsPlaces[numberPlace].GetCount() - 1;
        view.MoveToPosition(new Vector2(0, lvlCard > 0 ? -offset : 0));

        Transform tr = view.transform;

        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
            modelsPlaces[numberPlace].AddCard(tr.GetComponent<CardObjectView>().GetCardModel());
            tr.GetComponent<CardObjectView>().UpdatePosition();
        }

        BoxCollider2D collider = places[numberPlace].GetComponent<BoxCollider2D>();
        collider.offset = new Vector2(0, -(offset / 2) * lvlCard);
        collider.size = new Vector2(collider.size.x, defaultColliderY + offset * lvlCard);
    }

    /// <summary>
    /// Sends the top card back to the other pile: its object returns to the pool and its model to
    /// DeckController, then the collider is resized and DeckToA points are taken away.
    /// </summary>
    public void BackMoveToOther(int numberPlace)
    {
        Transform tr = places[numberPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }

        ResourcesController.instance.AddCardPrototype(tr.gameObject);

        CardModel model = modelsPlaces[numberPlace].GetCard();
        DeckController.instance.AddOtherCard(model);

        // Counted after the card is removed, so it is the level of the new top card.
        int lvlCard = modelsPlaces[numberPlace].GetCount() - 1;

        BoxCollider2D collider = places[numberPlace].GetComponent<BoxCollider2D>();
        collider.offset = new Vector2(0, -(offset / 2) * lvlCard);
        collider.size = new Vector2(collider.size.x, defaultColliderY + offset * lvlCard);

        if(OnAddPoints != null)
        {
            OnAddPoints(-InfoLevels.GetPoints(InfoLevels.ETypePoints.DeckToA));
        }
    }

    /// <summary>
    /// Moves the top card of an A pile to base place numberBasePlace through BasePlaceController
    /// and takes away BaseToA points.
    /// </summary>
    public void BackMoveToBase(int numberAPlace, int numberBasePlace)
    {
        Debug.Log("BackMoveToBase");
        Transform tr = places[numberAPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }

        int lvlCard = modelsPlaces[numberAPlace].GetCount() - 1;
        modelsPlaces[numberAPlace].GetCard();
        BoxCollider2D collider = places[numberAPlace].GetComponent<BoxCollider2D>();
        collider.offset = new Vector2(0, -(offset / 2) * lvlCard);
        collider.size = new Vector2(collider.size.x, defaultColliderY + offset * lvlCard);

        BasePlaceController.instance.ApplyBackObject(tr.GetComponent<CardObjectView>(), numberBasePlace);
        if(OnAddPoints != null)
        {
            OnAddPoints(-InfoLevels.GetPoints(InfoLevels.ETypePoints.BaseToA));
        }
    }

    /// <summary>
    /// Moves the top card from one A pile to another: it leaves the source model and collider, then
    /// is placed on the target the way ApplyBackObject does, with no point change.
    /// </summary>
    public void BackMoveAA(int numberFromPlace, int numberToPlace)
    {
        Transform tr = places[numberFromPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }
        modelsPlaces[numberFromPlace].GetCard();
        int lvlCard = modelsPlaces[numberFromPlace].GetCount() - 1;
        BoxCollider2D collider = places[numberFromPlace].GetComponent<BoxCollider2D>();
        collider.offset = new Vector2(0, -(offset / 2) * lvlCard);
        collider.size = new Vector2(collider.size.x, defaultColliderY + offset * lvlCard);

        CardObjectView view = tr.GetComponent<CardObjectView>();
        view.ClearPlaces();
        view.SetSortingOrder("PlaceCard", modelsPlaces[numberToPlace].GetCount());
        modelsPlaces[numberToPlace].AddCard(view.GetCardModel());
        tr = places[numberToPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }
        view.transform.parent = tr;
        lvlCard = modelsPlaces[numberToPlace].GetCount() - 1;
        view.MoveToPosition(new Vector2(0, lvlCard > 0 ? -offset : 0));

        Transform trChild = view.transform;

        while (trChild.childCount > 0)
        {
            trChild = trChild.GetChild(0);
            modelsPlaces[numberToPlace].AddCard(trChild.GetComponent<CardObjectView>().GetCardModel());
            trChild.GetComponent<CardObjectView>().UpdatePosition();
        }

        collider = places[numberToPlace].GetComponent<BoxCollider2D>();
        collider.offset = new Vector2(0, -(offset / 2) * lvlCard);
        collider.size = new Vector2(collider.size.x, defaultColliderY + offset * lvlCard);
    }

    /// <summary>
    /// Listeners receive point changes; the back moves here send negative values from InfoLevels.
    /// </summary>
    public delegate void AddCount(int count);
    public event AddCount OnAddPoints;
}
