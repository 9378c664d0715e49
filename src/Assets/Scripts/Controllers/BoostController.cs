/*
 * Handles the hint, shuffle and undo buttons of the play screen. A hint asks GameCentralController
 * for a move and shows it by sliding the card to its target and back, while a blocking panel stops
 * input until the animation ends. Shuffle resets undo history through BackMoveController, shuffles
 * through GameCentralController and shows a timed message. Undo is passed straight to
 * BackMoveController.
 */
using DG.Tweening;
using RalsaVel.Solitaire.Controllers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static CardObjectView;

public class BoostController : MonoBehaviour
{
    // instance 
    public static BoostController instance;

    // fields 
    [SerializeField]
    private GameCentralController GCController;
    
    [SerializeField]
    private BoostView view;

    [SerializeField] 
    private BlockView blockClick;

    /// <summary>
    /// When true, a hint plays every move found instead of just one.
    /// </summary>
    private bool allHelp;
    // methods
    void Start()
    {
        // singletone
        if (instance == null)
        {
            // Singleton set up in Start; a duplicate destroys itself before subscribing to any
            // button event.
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }

        //apply events
        view.OnHelpClick += HelpClick;
        view.OnShuffleClick += ShuffleClick;
        view.OnBackMoveClick += BackMoveClick;
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    /// <summary>
    /// клик на кнопка помощь
    /// </summary>
    private void HelpClick()
    {
        SoundsController.instance.PlaySound(SoundsController.ESoundType.BoosterHelp);
        // Input stays blocked until the hint animation ends or EndBlocking finishes.
        blockClick.gameObject.SetActive(true);
        HelpObject obj = new HelpObject();
        List<HelpObject> allHelpMoved = new List<HelpObject>();
        // Fills obj with one hint and allHelpMoved with all hints; returns false when no move
        // exists.
        bool isHave = GCController.HelpPoint(ref obj, ref allHelpMoved);
        if (isHave)
        {
            if (allHelp)
            {
                StartCoroutine(HelpAllAction(allHelpMoved));
            }
            else
            {
                HelpAction(obj);
                AdSDK.SendEventMap("game.booster", "name", "tip");
            }
        }
        else
        {
            // With no move, shows the no-moves message and lifts the block after 1.25 s.
            blockClick.EndBlocking(LanguageItem.instance.GetText(LanguageItem.ELanguageType.NoMoves), 1.25f);
        }
    }

    /// <summary>
    /// One hint: the card view to move, where it starts, where it would go, and whether it comes
    /// from the deck's open pile rather than from a view already on the table.
    /// </summary>
    public struct HelpObject
    {
            public CardObjectView view;
            public Vector2 startMove;
            public Vector2 toMove;
            public bool isDeck;

            public HelpObject(CardObjectView view, Vector2 startMove, Vector2 toMove, bool isDeck)
            {
                this.view = view;
                this.startMove = startMove;
                this.toMove = toMove;
                this.isDeck = isDeck;
            }
    }

    private void HelpAction(HelpObject obj)
    {
        
       
    // A deck hint uses a pooled card object. The card is taken off the open pile for the
    // animation, goes to toMove and back in 0.5 s each way, then is put back on the pile while the
    // object returns to the pool.
    if (obj.isDeck)
        {
            GameObject pref = ResourcesController.instance.GetCardPrototype();
            CardModel card = GCController.GetDeckOtherCard();
            CardObjectView viewCard = pref.GetComponent<CardObjectView>();
            viewCard.SetObject(card, obj.startMove, true);
            pref.transform.DOMove(obj.toMove, 0.5f).OnComplete(() =>
            {
                pref.transform.DOMove(obj.startMove, 0.5f).OnComplete(() =>
                {
                    GCController.AddDeckOtherCard(card);
                    ResourcesController.instance.AddCardPrototype(pref);
                    blockClick.gameObject.SetActive(false);
                });
            });
        }
        else if (obj.view != null)
        {
            Transform trChild = obj.view.transform;
                                // The card and all cards on it draw on top while they slide out
                                // and back, then return to the PlaceCard layer.
                                obj.view.SetSortingOrder("Moving");
                                while (trChild.childCount > 0)
                                {
                                    trChild = trChild.GetChild(0);
                                    trChild.GetComponent<CardObjectView>().SetSortingOrder("Moving");
                                }
                                
                                obj.view.transform.DOMove(obj.toMove, 0.5f).OnComplete(() =>
                                {
                                    obj.view.transform.DOMove(obj.startMove, 0.5f).OnComplete(() =>
                                    {
                                        Transform trChildBack = obj.view.transform;
                                        obj.view.SetSortingOrder("PlaceCard");
                                        while (trChildBack.childCount > 0)
                                        {
                                            trChildBack = trChildBack.GetChild(0);
                                            trChildBack.GetComponent<CardObjectView>().SetSortingOrder("PlaceCard");
                                        }
                                        blockClick.gameObject.SetActive(false);
                                    });
                                   
                                } );
        }
    }

   

    /// <summary>
    /// Plays the hints one at a time, 1 s apart, which matches the 1 s round trip of each; the list
    /// is emptied as it goes.
    /// </summary>
    private IEnumerator HelpAllAction(List<HelpObject> objs)
    {
        Debug.Log(objs.Count);
        while (objs.Count>0)
        {
            HelpAction(objs[0]);
            objs.RemoveAt(0);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// клик по кнопке перемешать
    /// </summary>
    private void ShuffleClick()
    {
        SoundsController.instance.PlaySound(SoundsController.ESoundType.BoosterShuflle);
        AdSDK.SendEventMap("game.booster", "name", "shuffle");
        // Undo history is reset before shuffling, so undo cannot step back across the shuffle.
        BackMoveController.instance.ResetBackMove();
        blockClick.gameObject.SetActive(true);
        GCController.ShuffleAction();
        // The block lifts after 2 s, showing the shuffling message.
        blockClick.EndBlocking(LanguageItem.instance.GetText(LanguageItem.ELanguageType.Shuffling),2f);
    }

    /// <summary>
    /// клик по кнопке назад
    /// </summary>
    private void BackMoveClick()
    {
        SoundsController.instance.PlaySound(SoundsController.ESoundType.BoosterUndo);
        BackMoveController.instance.BackMove();
    }

    

    //history controller
   public struct HistoryMove
    {
        /// <summary>
        /// A card view paired with a PlaceCard.
        /// </summary>
        public CardObjectView view;
        public PlaceCard place;

        public HistoryMove(CardObjectView view, PlaceCard place)
        {
            this.view = view;
            this.place = place;
        }
    }
}
