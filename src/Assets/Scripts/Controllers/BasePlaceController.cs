/*
 * Manages the seven tableau columns of a solitaire layout. For each column it keeps a card model
 * stack in modelsPlaces and a chain of card transforms under places, where every card is the only
 * child of the card beneath it. After resources finish loading, OnLoadingResources builds the
 * columns and InitCards deals into them. From then on, mouse and trigger events from each column's
 * ClickListener drive dragging, drop checks through isApply and placement through ApplyObject.
 * Placements and automatic flips are recorded with BackMoveController, and undo comes back through
 * BackMoveBase, BackMoveA, BackMoveToOther, BackCloseCard and ApplyBackObject, so models and
 * transform chains must always change together.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using RalsaVel.Solitaire.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BasePlaceController : MonoBehaviour,  IContollers
{
    // instance
    public static BasePlaceController instance;

    [SerializeField] private BasePlacesView view;

    /// <summary>
    /// One card stack per column, indexed the same as places and placesCardView. The code reads a
    /// top card by taking it with GetCard and putting it straight back with AddCard.
    /// </summary>
    private PlaceModel<CardModel>[] modelsPlaces;
    /// <summary>
    /// Column root objects created by the view. Because each card is parented to the card below it,
    /// the deepest child of a root is that column's top card.
    /// </summary>
    private GameObject[] places;
    /// <summary>
    /// Pairs this controller with each column object; these pairs are handed to dragged cards as
    /// candidate drop places.
    /// </summary>
    private CardObjectView.PlaceCard[] placesCardView;
    /// <summary>
    /// The card currently dragged out of a column, or null when no drag started here.
    /// </summary>
    private CardObjectView viewCard;

    private int _countPlaces = 7;
    
    /// <summary>
    /// Vertical gap in world units between stacked cards, used for card positions, click depth and
    /// collider growth.
    /// </summary>
    private float offset = 0.4f;
    /// <summary>
    /// Collider height of a column holding one card; UpdateColliders adds one offset for each
    /// further card.
    /// </summary>
    private float defaultColliderY = 2.92f;
    
    //events
    public delegate void AddCount(int count);
    /// <summary>
    /// Raised with a negative amount when a scoring move into a column is undone.
    /// </summary>
    public event AddCount OnAddPoints;

    
    //properties
    public int countPlaces => _countPlaces;

    private void Awake()
    {
        // A second copy destroys itself at once, so instance keeps pointing to the first.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Columns can only be built once ResourcesController has loaded, so setup waits for its
        // OnCompleteLoading event.
        ResourcesController.instance.OnCompleteLoading += OnLoadingResources;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnLoadingResources()
    {
        // InitCards and every column method rely on these stacks and on places, so none of them
        // work before this handler has run.
        modelsPlaces = new PlaceModel<CardModel>[_countPlaces];
        for (int i = 0; i < _countPlaces; i++)
        {
            modelsPlaces[i] = new PlaceModel<CardModel>();
        }

        places = view.CreateView(modelsPlaces);
        int index = 0;
        placesCardView = new CardObjectView.PlaceCard[places.Length];
        // Each place object needs a ClickListener, and its order in places fixes the column index
        // used everywhere else.
        foreach (var place in places)
        {
            ClickListener clickListener = place.GetComponent<ClickListener>();
            clickListener.OnMouseDownEvent += OnMouseDownPlace;
            clickListener.OnMouseUpEvent += OnMouseUpPlace;
            clickListener.OnTriggerEnterEvent += EnterInPlace;
            clickListener.OnTriggerExitEvent += ExitInPlace;
            placesCardView[index] = new CardObjectView.PlaceCard(this, place);
            index++;
        }
    }

    private void OnMouseDownPlace(ClickListener obj)
    {
        // Works out which card of the column was pressed from how far the pointer is below the
        // column's top edge.
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        BoxCollider2D boxCollider = obj.GetComponent<BoxCollider2D>();
        // The column's top edge in world y: the parent's y, plus half the collider height, plus
        // the collider's y offset.
        double height = (obj.transform.parent.transform.position.y+boxCollider.bounds.size.y/2+boxCollider.offset.y);
        int index = GetNumberObjectPlace(obj.gameObject);
        // Depth counted from the bottom card and capped at the top card. Example: with offset 0.4
        // and the pointer 1.0 below the top edge, 1.0/0.4 = 2.5 truncates to 2, which is the third
        // card. On an empty column the cap is -1, so the press is ignored.
        int heightOffset = System.Math.Min((int) ((height - mousePos.y) / offset), modelsPlaces[index].GetCount()-1);
        if (heightOffset < 0) return;
        // Walks down the chain from the bottom card to the pressed one.
        Transform transformMoving = obj.transform.GetChild(0);
        for (int i = 0; i < heightOffset; i++)
        {
            transformMoving = transformMoving.GetChild(0);
        }

        // Face-down cards cannot be picked up.
        if (!transformMoving.GetComponent<CardObjectView>().GetCardModel().isOpen) return;
        // Removes the pressed card and every card above it from the model, leaving heightOffset
        // cards; they are re-added wherever the stack is dropped.
        while (modelsPlaces[index].GetCount()!=heightOffset)
        {
            modelsPlaces[index].GetCard(); 
        }
        
        // Detaching the pressed card carries the cards above it along, since they are its
        // descendants.
        transformMoving.transform.parent = null;
        viewCard = transformMoving.GetComponent<CardObjectView>();
        viewCard.OpenAnimationMoving(mousePos);
        // The source column is registered as a place so the card has somewhere to go back to.
        viewCard.AddPlace(placesCardView[index]);
        viewCard.SetSortingOrder("Moving");

        Transform tr = viewCard.transform;
        // Raises every carried card to the Moving layer as well, so the whole stack draws over the
        // table.
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
            tr.GetComponent<CardObjectView>().SetSortingOrder("Moving");
        }
    }
    
    private void OnMouseUpPlace(ClickListener obj)
    {
        // Ends only a drag that started in this controller, then turns up any column whose top
        // card is left face down.
        if (viewCard != null)
        {
            viewCard.CloseAnimationMoving();
            viewCard = null;
            OpenCards();
        }
    }

    /// <summary>
    /// Trigger contact with a column adds it to the card's candidate places; ExitInPlace removes it
    /// again.
    /// </summary>
    private void EnterInPlace(GameObject obj, GameObject triggerObj)
    {
        triggerObj.GetComponent<CardObjectView>().AddPlace(placesCardView[GetNumberObjectPlace(obj)]);
    }

    private void ExitInPlace(GameObject obj, GameObject triggerObj)
    {
        triggerObj.GetComponent<CardObjectView>().RemovePlace(placesCardView[GetNumberObjectPlace(obj)]);
    }
    
    //implements IController
    public void ApplyObject(CardObjectView view, CardObjectView.PlaceCard lastPlace, CardObjectView.PlaceCard currentPlace)
    {
        // Places the dropped stack on the target column, with model, parent, local position and
        // sorting order all following the new stack height.
        GameObject objectPlace = currentPlace.obj;
            int numberToPlace = GetNumberObjectPlace(objectPlace);
            // Stays 0 when the source place has no controller.
            int numberFromPlace = 0;
            if (lastPlace.controller != null)
            {
                numberFromPlace = lastPlace.controller.GetNumberObjectPlace(lastPlace.obj); 
            }
            // The 1-based position the moved card takes in the target column, recorded for undo.
            // BackMoveBase walks that many steps from the column root to find the card again.
            // Example: a target holding 3 cards gives 4.
            int numberCard = modelsPlaces[numberToPlace].GetCount()+1;
            view.ClearPlaces();
            int countModel = modelsPlaces[numberToPlace].GetCount();
            // Sorting order equals the number of cards below, so a card dropped onto 3 cards gets
            // order 3 and each carried card gets one more.
            view.SetSortingOrder("PlaceCard",countModel);
            modelsPlaces[numberToPlace].AddCard(view.GetCardModel());
            Transform tr = places[numberToPlace].transform;
            while (tr.childCount > 0)
            {
                tr = tr.GetChild(0);
            }
            view.transform.parent = tr;
            int countBelow = modelsPlaces[numberToPlace].GetCount()-1;
            // The offset is local to the parent card; the first card of an empty column sits on
            // the column root with no offset.
            view.MoveToPosition(new Vector2(0,countBelow>0?-offset:0));
            Transform trChild = view.transform;
            // Cards riding on the moved one keep their parents, but they must be pushed into this
            // column's model in bottom-to-top order.
            while (trChild.childCount > 0)
            {
                countModel++;
                trChild = trChild.GetChild(0);
                modelsPlaces[numberToPlace].AddCard(trChild.GetComponent<CardObjectView>().GetCardModel());
                trChild.GetComponent<CardObjectView>().SetSortingOrder("PlaceCard",countModel);
                trChild.GetComponent<CardObjectView>().UpdatePosition();
            }
            this.UpdateColliders();
            // Only moves with a known source object are added to the undo history.
            if (lastPlace.obj != null)
                BackMoveController.instance.AddBackMove(currentPlace.controller.GetPlace(),
                    lastPlace.controller.GetPlace(), numberToPlace, numberFromPlace, numberCard);
    }

    /// <summary>
    /// Drop rule. On a non-empty column, the card's rank value must be one below the top card's
    /// rank value. Also, one type value must be below 2 and the other 2 or above. Example: rank 5
    /// with type 0 may go on rank 6 with type 2 or 3. An empty column accepts only number_K.
    /// </summary>
    public bool isApply(CardObjectView view, GameObject objPlace)
    {
        CardModel viewModel = view.GetCardModel();
        int place = GetNumberObjectPlace(objPlace);
        if (modelsPlaces[place].GetCount() > 0)
        {
            // Peek: the top card is taken off and put straight back.
            CardModel forPlace = modelsPlaces[place].GetCard();
            modelsPlaces[place].AddCard(forPlace);
            int numberCard = (int) viewModel.number, typeCard = (int) viewModel.type;
            int numberTop = (int) forPlace.number, typeTop = (int) forPlace.type;
            return numberCard == numberTop -1 && ((typeCard < 2 && typeTop > 1) || (typeCard > 1 && typeTop < 2));
        }
        else
        {
            return viewModel.number == CardModel.ECardNumer.number_K;
        }
    }

    /// <summary>
    /// Linear search over places; an object that is not found also yields 0, the same as the first
    /// column.
    /// </summary>
    public int GetNumberObjectPlace(GameObject obj)
    {
        for (int i = 0; i < places.Length; i++)
        {
            if(places[i].Equals(obj))
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Same rule as the other isApply, for a model and a column index; the XOR is true when exactly
    /// one of the two type values is above 1.
    /// </summary>
    public bool isApply(CardModel model, int placeNumber)
    {
        if (modelsPlaces[placeNumber].GetCount() > 0)
        {
            CardModel forPlace = modelsPlaces[placeNumber].GetCard();
            modelsPlaces[placeNumber].AddCard(forPlace);
            int numberCard = (int) model.number, typeCard = (int) model.type;
            int numberTop = (int) forPlace.number, typeTop = (int) forPlace.type;
            return numberCard == numberTop -1 && (typeCard>1 ^ typeTop>1);
        }
        else
        {
            return model.number == CardModel.ECardNumer.number_K;
        }
    }

    /// <summary>
    /// Identifies this controller as the Base kind of place in undo records.
    /// </summary>
    public BackMoveController.ETypeBackMove GetPlace()
    {
        return BackMoveController.ETypeBackMove.Base;
    }

    /// <summary>
    /// размещаем карты в places
    /// </summary>
    /// <param name="cards"></param>
    public void InitCards(List<CardModel> cards)
    {
       
        
        // Deals row by row: pass j puts one card on each column from the last down to column j,
        // and only the card landing on column j is face up. Column i therefore ends with i+1
        // cards, its top one open. This uses the first 28 entries of cards, and a shorter list
        // throws an out-of-range exception.
        int indexCard = 0;
           
                for (int j = 0; j < countPlaces; j++)
                {
                    for (int i = countPlaces-1; i >= j; i--)
                    {
                        CardModel model = cards[indexCard];
                        GameObject objectPrototype = ResourcesController.instance.GetCardPrototype();
                        CardObjectView cardView = objectPrototype.GetComponent<CardObjectView>();
                        cardView.SetObject(model,Vector2.zero,i==j);
                        cardView.SetSortingOrder("PlaceCard",modelsPlaces[i].GetCount());
                        Transform tr = places[i].transform;
                        while (tr.childCount > 0)
                        {
                            tr = tr.GetChild(0);
                        }
                        cardView.transform.parent = tr;
                        // Read before AddCard, so the first card of a column gets no offset.
                        int countBelow = modelsPlaces[i].GetCount();
                        cardView.MoveToPosition(new Vector2(0,countBelow>0?-offset:0));
                        cardView.UpdatePosition();
                        modelsPlaces[i].AddCard(model);
                        indexCard += 1;
                    }
                }
                this.UpdateColliders();
        
    }

    /// <summary>
    /// Resizes each column's collider to cover its stack. Example: 3 cards give height 2.92 + 0.4·2
    /// = 3.72 and y offset -0.4, stretching the box downward. An empty column gives height 2.52 and
    /// offset +0.2.
    /// </summary>
    private void UpdateColliders()
    {
        for (int i = 0; i < countPlaces; i++)
        {
            BoxCollider2D boxCollider = places[i].GetComponent<BoxCollider2D>();
            boxCollider.offset = new Vector2(0,-(offset/2) *(modelsPlaces[i].GetCount()-1));
            boxCollider.size = new Vector2(boxCollider.size.x, defaultColliderY+offset * (modelsPlaces[i].GetCount()-1));
        }
    }

    /// <summary>
    /// Turns up the top card of every column whose top card is face down, recording each flip as a
    /// CloseCard undo step.
    /// </summary>
    private void OpenCards()
    {
        for (int i = 0; i < countPlaces; i++)
        {
            if (modelsPlaces[i].GetCount() > 0)
            {
                CardModel model = modelsPlaces[i].GetCard();
                modelsPlaces[i].AddCard(model);
                if (!model.isOpen)
                {
                    BackMoveController.instance.AddBackMove(BackMoveController.ETypeBackMove.CloseCard, BackMoveController.ETypeBackMove.CloseCard,i,0,0);
                    Transform tr = places[i].transform;
                    while (tr.childCount > 0)
                    {
                        tr = tr.GetChild(0);
                    }
                    tr.GetComponent<CardObjectView>().OpenCard();
                }
            }
        }

    
    }

    /// <summary>
    /// Returns the array itself, so callers see and can change the live stacks.
    /// </summary>
    public PlaceModel<CardModel>[] GetModels()
    {
        return modelsPlaces;
    }

    /// <summary>
    /// World position where the next card of the column would lie: one offset below the top card,
    /// or the column root itself when the column is empty.
    /// </summary>
    public Vector2 GetPosNumber(int numberPlace)
    {
        
        Transform trChild = places[numberPlace].transform;
        while (trChild.childCount > 0)
        {
            trChild = trChild.GetChild(0);
        }

        Vector2 pos = trChild.position;
        
        pos.y -= modelsPlaces[numberPlace].GetCount() > 0 ? offset : 0;
            return pos;
    }

    /// <summary>
    /// Steps pos children down from the column root, so pos 1 is the bottom card and pos 0 is the
    /// root.
    /// </summary>
    public CardObjectView GetCardViewAtPos(int numberPlace, int pos)
    {
        Transform trChild = places[numberPlace].transform;
        for (int i = 0; i < pos; i++)
        {
            trChild = trChild.GetChild(0);
        }

        return trChild.GetComponent<CardObjectView>();
    }

    /// <summary>
    /// Undo of an automatic flip: counts a move and closes the top card view, leaving the model as
    /// it is.
    /// </summary>
    public void BackCloseCard(int numberPlace)
    {
        GameCentralController.instance.AddMoves(1);
        Transform tr = places[numberPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }
        tr.GetComponent<CardObjectView>().CloseCard();
    }

    /// <summary>
    /// Same placement as ApplyObject but with no undo record, for cards coming back during undo.
    /// </summary>
    public void ApplyBackObject(CardObjectView view, int numberPlace)
    {
        
                    view.ClearPlaces();
                    int countModel = modelsPlaces[numberPlace].GetCount();
                    view.SetSortingOrder("PlaceCard",countModel);
                    modelsPlaces[numberPlace].AddCard(view.GetCardModel());
                    Transform tr = places[numberPlace].transform;
                    while (tr.childCount > 0)
                    {
                        tr = tr.GetChild(0);
                    }
                    view.transform.parent = tr;
                    int countBelow = modelsPlaces[numberPlace].GetCount()-1;
                    view.MoveToPosition(new Vector2(0,countBelow>0?-offset:0));
                    Transform trChild = view.transform;
                    while (trChild.childCount > 0)
                    {
                        countModel++;
                        trChild = trChild.GetChild(0);
                        modelsPlaces[numberPlace].AddCard(trChild.GetComponent<CardObjectView>().GetCardModel());
                        trChild.GetComponent<CardObjectView>().SetSortingOrder("PlaceCard",countModel);
                        trChild.GetComponent<CardObjectView>().UpdatePosition();
                    }
                    this.UpdateColliders();
    }

    /// <summary>
    /// Undoes a column-to-column move. numberCard is the 1-based position stored by ApplyObject, so
    /// the card found there and everything above it leave numberFromPlace and are appended to
    /// numberToPlace.
    /// </summary>
    public void BackMoveBase(int numberFromPlace, int numberToPlace, int numberCard)
    {
        CardObjectView cardView = GetCardViewAtPos(numberFromPlace, numberCard);
        Debug.Log(cardView.cardModel.type+" "+cardView.cardModel.number);
        numberCard--;
        if (numberCard >= 0)
        {
            // Pops models until only the cards below the moved one remain. Example: numberCard 4
            // becomes 3, so the source model is trimmed to 3 cards.
            while (modelsPlaces[numberFromPlace].GetCount()!=numberCard)
            {
                modelsPlaces[numberFromPlace].GetCard(); 
            }
        }
      
       
    
       
        cardView.ClearPlaces();
        int countModel = modelsPlaces[numberToPlace].GetCount();
        cardView.SetSortingOrder("PlaceCard",countModel);
        modelsPlaces[numberToPlace].AddCard(cardView.GetCardModel());
        Transform tr = places[numberToPlace].transform;
        while (tr.childCount > 0)
        {
            tr = tr.GetChild(0);
        }
        cardView.transform.parent = tr;
        int countBelow = modelsPlaces[numberToPlace].GetCount()-1;
        cardView.MoveToPosition(new Vector2(0,countBelow>0?-offset:0));
        Transform trChild = cardView.transform;
        while (trChild.childCount > 0)
        {
            countModel++;
            trChild = trChild.GetChild(0);
            modelsPlaces[numberToPlace].AddCard(trChild.GetComponent<CardObjectView>().GetCardModel());
            trChild.GetComponent<CardObjectView>().SetSortingOrder("PlaceCard",countModel);
            trChild.GetComponent<CardObjectView>().UpdatePosition();
        }
        this.UpdateColliders();
        
    }

    /// <summary>
    /// Undoes a move from a PlaceAController place onto this column. The top card leaves this
    /// column's model and is passed to place numberPlaceA, and the points that move gave are
    /// subtracted.
    /// </summary>
    public void BackMoveA(int numberPlace, int numberPlaceA)
    {
        Transform tr = places[numberPlace].transform;
        while (tr.childCount > 0)
        {
            tr =  tr.GetChild(0);
        } 
        // Only the model loses the card here; the view is passed on with its transform unchanged.
        modelsPlaces[numberPlace].GetCard(); 
        CardObjectView cardView = tr.GetComponent<CardObjectView>();
        this.UpdateColliders();
        PlaceAController.instance.ApplyBackObject(cardView, numberPlaceA);
        if(OnAddPoints!= null) OnAddPoints.Invoke(-InfoLevels.GetPoints(InfoLevels.ETypePoints.AToBase));
    }

    /// <summary>
    /// Undoes a move from the deck's open pile onto this column. The top model returns to
    /// DeckController, its view goes back to the resources pool, and the points are taken back.
    /// </summary>
    public void BackMoveToOther(int numberPlace)
    {
        Transform tr = places[numberPlace].transform;
        while (tr.childCount > 0)
        {
            tr =  tr.GetChild(0);
        }

        CardModel model = modelsPlaces[numberPlace].GetCard();
       
        DeckController.instance.AddOtherCard(model); 
        ResourcesController.instance.AddCardPrototype(tr.gameObject);
        this.UpdateColliders();
        if(OnAddPoints!= null) OnAddPoints.Invoke(-InfoLevels.GetPoints(InfoLevels.ETypePoints.DeckToBase));
    }
}
