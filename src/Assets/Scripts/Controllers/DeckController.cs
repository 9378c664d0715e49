/*
 * Runs the stock and its open pile. Clicking the face-down stock moves one card to the open pile,
 * or, once the stock is empty, moves the whole open pile back; both steps are recorded with
 * BackMoveController. The top open card can be dragged out as a pooled card object, and if it is
 * dropped back here, ApplyObject returns it to the pile. BackToDeck, BackToOther and AddOtherCard
 * undo those steps and draws onto the table. Clicks are ignored until isInput is set true, and
 * InitCards must have built the model before that.
 */
using System.Collections.Generic;
using DG.Tweening;
using RalsaVel.Solitaire.Controllers;
using UnityEngine;
using UnityEngine.UIElements;

public class DeckController : MonoBehaviour, IContollers
{
    // instance
    public static DeckController instance;

    [SerializeField] private DeckView view;

    private DeckModel model;
    /// <summary>
    /// Write-only through isInput and false at start, so the stock and pile ignore clicks until
    /// another controller enables them.
    /// </summary>
    private bool _isInput = false;

    private CardObjectView viewCard;
    /// <summary>
    /// PlaceCard for the open pile, created after loading and set as the origin place of cards
    /// dragged from it.
    /// </summary>
    private CardObjectView.PlaceCard place;
    //events
    public delegate void AddCount(int count);
    public event AddCount OnAddPoints;
    
    public delegate void MovesDelegate();
    public event MovesDelegate OnMovesUpdate;
    //properties

    public bool isInput
    {
        set => _isInput = value;
    }
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second copy destroys itself, so instance keeps the first.
            DestroyImmediate(gameObject);
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        view.GetShirtListener().OnMouseDownEvent += OnMouseDownDeck;
        view.GetOtherListener().OnMouseDownEvent += OnMouseDownOther;
        view.GetOtherListener().OnMouseUpEvent += OnMouseUpOther;
        ResourcesController.instance.OnCompleteLoading += CompleteLoading;
    }

    private void CompleteLoading()
    {
        place = new CardObjectView.PlaceCard(this,view.GetOtherListener().gameObject);
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    private void OnMouseDownDeck(ClickListener obj)
    {
        if (!_isInput) return;
        // The stock has cards: draw one onto the open pile.
        if (model.countDeckModel > 0)
        {
            SoundsController.instance.PlaySound(SoundsController.ESoundType.CardTake);
            CardModel model = this.model.GetDeckCard();
            this.model.AddOtherCard(model);
            view.UpdateView();
            if(OnMovesUpdate!=null) OnMovesUpdate.Invoke();
            BackMoveController.instance.AddBackMove(BackMoveController.ETypeBackMove.Other,
                BackMoveController.ETypeBackMove.Deck,0,0,0);
        }
        else
        {
            SoundsController.instance.PlaySound(SoundsController.ESoundType.DeckShuffle);
            // The stock is empty: the pile's count is read once, since each step lowers it. All
            // open cards go back to the stock and NewDeck points are given. When both piles are
            // empty, this branch still gives the points and records an undo step.
            for (int i = 0, length = model.countOtherModel; i < length; i++)
            {
               model.AddDeckCard(model.GetOtherCard());
            }
            view.UpdateView();
            if(OnAddPoints!=null) OnAddPoints.Invoke(InfoLevels.GetPoints(InfoLevels.ETypePoints.NewDeck));
            BackMoveController.instance.AddBackMove(BackMoveController.ETypeBackMove.Deck,
                BackMoveController.ETypeBackMove.Other,0,0,0);
        }
    }

    private void OnMouseDownOther(ClickListener obj)
    {
        
        if (_isInput && model.countOtherModel > 0)
        {
            // The card leaves the pile model for the drag; ApplyObject puts it back if it is
            // dropped here.
            CardModel model = this.model.GetOtherCard();
            view.UpdateView();
            GameObject objPrototype = ResourcesController.instance.GetCardPrototype();
            viewCard = objPrototype.GetComponent<CardObjectView>();
            viewCard.SetSortingOrder("Moving", 0);
            viewCard.SetObject(model,view.GetOtherPosition(),true);
            // The card starts face up at the pile's position and follows the pointer.
            viewCard.OpenAnimationMoving(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            viewCard.AddPlace(place);
        }
        
    }

    private void OnMouseUpOther(ClickListener obj)
    {
        if (viewCard != null)
        {
            viewCard.CloseAnimationMoving();
            viewCard = null;
        }
    }

    public void InitCards(List<CardModel> cards)
    {
        model = new DeckModel(cards,view);
    }

    /// <summary>
    /// Drop target for cards taken from the pile: the model returns to the open pile and the card
    /// object goes back to the pool.
    /// </summary>
    public void ApplyObject(CardObjectView view, CardObjectView.PlaceCard lastPlace, CardObjectView.PlaceCard currentPlace)
    {
        view.ClearPlaces();
        CardModel model = view.GetCardModel();
        this.model.AddOtherCard(model); 
        ResourcesController.instance.AddCardPrototype(view.gameObject);
        this.view.UpdateView();
    }

    /// <summary>
    /// Any card may be dropped back here; there is only one place, so its number is always 0.
    /// </summary>
    public bool isApply(CardObjectView view, GameObject objPlace)
    {
        return true;
    }

    public int GetNumberObjectPlace(GameObject obj)
    {
        return 0;
    }

    public BackMoveController.ETypeBackMove GetPlace()
    {
        return BackMoveController.ETypeBackMove.Deck;
    }

    public PlaceModel<CardModel> GetModelOther()
    {
        return model.GetOtherModel();
    }

    public Vector2 GetOtherPosition()
    {
        return view.GetOtherPosition();
    }

    public void UpdateDeckView()
    {
        view.UpdateView();
    }

    public PlaceModel<CardModel> GetDeckModel()
    {
        return model.GetDeckModel();
    }

    /// <summary>
    /// Undoes a draw by moving the top open card back onto the stock.
    /// </summary>
    public void BackToDeck()
    {
        SoundsController.instance.PlaySound(SoundsController.ESoundType.CardTake);
        CardModel model = this.model.GetOtherCard();
        this.model.AddDeckCard(model);
        view.UpdateView();
    }

    /// <summary>
    /// Undoes a recycle: every stock card returns to the open pile, the NewDeck points are taken
    /// back, and a move is counted.
    /// </summary>
    public void BackToOther()
    {
        SoundsController.instance.PlaySound(SoundsController.ESoundType.DeckShuffle);
        for (int i = 0, length = model.countDeckModel; i < length; i++)
        {
            model.AddOtherCard(model.GetDeckCard());
        }
        view.UpdateView();
        if(OnAddPoints!=null) OnAddPoints.Invoke(-InfoLevels.GetPoints(InfoLevels.ETypePoints.NewDeck));
        GameCentralController.instance.AddMoves(1);
    }

    /// <summary>
    /// Receives a card model taken back from the table during undo.
    /// </summary>
    public void AddOtherCard(CardModel modelCard)
    {
        SoundsController.instance.PlaySound(SoundsController.ESoundType.CardTake);
        model.AddOtherCard(modelCard);
        view.UpdateView();
    }
}
