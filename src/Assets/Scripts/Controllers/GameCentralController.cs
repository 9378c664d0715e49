/*
 * Runs one solitaire level from deal to win. When the resource loader reports completion, it reads
 * the level's card list from a JSON text asset. The back of the list is dealt to the tableau piles
 * and the front goes to the deck. Move and point events from the deck, the piles, the foundations
 * and every created card view feed shared counters, and each update re-checks the win condition. A
 * win records stars, best score, best time, unlocked levels and coins in PlayerPrefs, then plays a
 * falling-cards animation before the popup. Hint search and reshuffling read the pile models by
 * popping cards and pushing them back, so pile state is restored after each check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Text;
using UnityEngine.UI;

namespace RalsaVel.Solitaire.Controllers
{
public class GameCentralController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake; other scripts reach this controller through it.
    /// </summary>
    public static GameCentralController instance;

    /// <summary>
    /// Kept active from Start until the deal finishes, and again through the win animation until
    /// the popup opens.
    /// </summary>
    [SerializeField] private GameObject blockObject;
    [SerializeField] private GameObject winUI;
	[SerializeField] private UIState uiState;
    [SerializeField] private Timer timer;

    [SerializeField] private DeckController deckController;
    [SerializeField] private BasePlaceController basePlaceController;
    [SerializeField] private PlaceAController placeAController;

    private List<CardModel> allCards;

    private int moves;
    private int points;

	/// <summary>
	/// Public and serialized, so the inspector can set it, but nothing in this class reads it.
	/// </summary>
	public int numberSaveLevel = 1;
	/// <summary>
	/// Win target: IsWin compares the foundation card count to this value.
	/// </summary>
	private int countCards = 52;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second copy of the controller removes its whole GameObject at once, so only the
            // first instance ever receives the Start subscriptions.
            DestroyImmediate(gameObject);
        }
    }

    private void Start()
    {
        SoundsController.instance.StopMusic(SoundsController.EMusicType.Main);
        SoundsController.instance.PlayMusic(SoundsController.EMusicType.Game);

        blockObject.SetActive(true);

        // Для мобильных устройств
        Input.multiTouchEnabled = false;

        // Subscribing here means dealing waits for the loader's completion event. Every card
        // object the loader creates is also wired to the move and point handlers.
        ResourcesController.instance.OnCompleteLoading += LoadedResources;
        ResourcesController.instance.OnCreateCard += OnCreateCard;

        timer.OnTimeSecondUpdate += OnTimeSecondUpdate;
        deckController.OnMovesUpdate += OnMovesUpdate;
        deckController.OnAddPoints += OnAddPoints;
        placeAController.OnAddPoints += OnAddPoints;
        basePlaceController.OnAddPoints += OnAddPoints;
        // Entering a level marks it as the last opened one, before any win can move that mark
        // forward.
        PlayerPrefs.SetInt("BaseWorld_LastOpenLevel", MapController.numberLevel);
    }

	private void Update()
	{

	}

    private void LoadedResources()
    {
        // LoadCards appends to this field, so the list must be created first.
        allCards = new List<CardModel>();

		LoadCards(ref allCards);

        var count = basePlaceController.countPlaces;
        // Triangular count for the tableau: pile k holds k cards. With 7 places that is 7*8/2 = 28
        // cards, which leaves 52 - 28 = 24 for the deck.
        var countInPlaces = (count * (count + 1)) / 2;

        // The split is by position: the first Count - countInPlaces cards go to the deck and the
        // last countInPlaces go to the piles. The file order therefore fixes the deal, and no
        // shuffle happens here.
        deckController.InitCards(allCards.GetRange(0, allCards.Count - countInPlaces));
        basePlaceController.InitCards(allCards.GetRange(allCards.Count - countInPlaces, countInPlaces));
        deckController.isInput = true;
        uiState.UpdateTime(null);

        moves = 0;
        uiState.UpdateMoves(0);
        timer.Play();

        blockObject.SetActive(false);
		AdSDK.SendEvent("game.start");
    }

    /// <summary>
    /// Fisher-Yates in place, walking from the end. Each step swaps a random index in [0, n) with
    /// index n-1. For 3 cards, k is picked from 0..2 and swapped into slot 2, then k is picked from
    /// 0..1 and swapped into slot 1. A new System.Random is created on every call.
    /// </summary>
    private void Shuffle(ref List<CardModel> list)
    {
        int n = list.Count;
        System.Random rnd = new System.Random();
        while (n > 1)
        {
            int k = rnd.Next(0, n) % n;
            n--;
            CardModel value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    private void OnTimeSecondUpdate(Timer timer)
    {
        uiState.UpdateTime(timer);
    }

    /// <summary>
    /// Every counted move, from the deck or a card view, triggers a win check.
    /// </summary>
    private void OnMovesUpdate()
    {
        moves++;
        uiState.UpdateMoves(moves);
        IsWin(false);
    }

    /// <summary>
    /// Handles point events from the deck, both place controllers and each card view. Count is
    /// added as given, and a win check follows.
    /// </summary>
    private void OnAddPoints(int count)
    {
        points += count;
        uiState.UpdatePoints(points);
        IsWin(false);
    }

    private void OnCreateCard(GameObject obj)
    {
        obj.GetComponent<CardObjectView>().OnMovesUpdate += OnMovesUpdate;
        obj.GetComponent<CardObjectView>().OnAddPoints += OnAddPoints;
    }

    /// <summary>
    /// One card entry in a level file. The two ints are the numeric values of CardModel.ECardType
    /// and CardModel.ECardNumer, cast back when loading.
    /// </summary>
    [System.Serializable]
    public class CardTypeJson
    {
        public int cardType;
        public int cardNumber;

        public CardTypeJson(int cardType, int cardNumber)
        {
            this.cardType = cardType;
            this.cardNumber = cardNumber;
        }
    }

    /// <summary>
    /// Root of a level file: {"allCards": [ {cardType, cardNumber}, ... ]}. This matches what
    /// SaveCardLayout writes.
    /// </summary>
    public class CardArrayJson
    {
        public CardTypeJson[] allCards;
    }

    /// <summary>
    /// Fires when the foundations hold all countCards cards, or always when test is true. The test
    /// path keeps the block hidden and opens the popup at once. A real win keeps the block active
    /// and runs the fall animation first.
    /// </summary>
    private void IsWin(bool test)
    {
        int countCardsInPlaces = placeAController.CountCardsInPlaces();
        if (countCardsInPlaces == countCards || test)
        {
			AdSDK.SendEvent("game.win");
            PlayerPrefs.SetInt("countWinGames", PlayerPrefs.GetInt("countWinGames") + 1);
            blockObject.SetActive(!test);
            timer.Pause();

            // Расчитываем количество звездочек
            int countStars = 1;
            long gameTime = timer.GetTime();
            // Stars start at 1 and gain one each below 300 and below 150 of the timer's value. A
            // time of 200 gives 2 stars, 100 gives 3, and 400 gives 1.
            countStars += gameTime < 300 ? 1 : 0;
            countStars += gameTime < 150 ? 1 : 0;
            var levelInfo = InfoLevels.GetLevelInfo(MapController.numberLevel);
            // Stars and score only ever rise: the stored value is replaced just when the new one
            // is higher.
            levelInfo.countStars = levelInfo.countStars < countStars ? countStars : levelInfo.countStars;
            levelInfo.bestScore = levelInfo.bestScore < points ? points : levelInfo.bestScore;

            // Время
            if (levelInfo.bestTime == -1)
            {
                levelInfo.bestTime = gameTime;
            }
            else
            {
                levelInfo.bestTime = gameTime < levelInfo.bestTime ? gameTime : levelInfo.bestTime;
            }

            InfoLevels.SetLevelInfo(levelInfo, MapController.numberLevel);
            // The last-open marker moves on only below level 20. The max-open level is raised to
            // numberLevel + 1 regardless and never lowered.
            if (MapController.numberLevel < 20)
            {
                PlayerPrefs.SetInt("BaseWorld_LastOpenLevel", MapController.numberLevel + 1);
            }
            PlayerPrefs.SetInt("BaseWorld_MaxOpenLevel", Math.Max(MapController.numberLevel + 1, PlayerPrefs.GetInt("BaseWorld_MaxOpenLevel")));

            // Монетки
            int coins = countStars * 10;
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + coins);
            UIMoney.instance.UpdateMoney();
            winUI.GetComponent<UIWin>().UpdateView(countStars, timer.GetTimeFormat(), levelInfo.bestTime, moves.ToString(), points.ToString(), levelInfo.bestScore.ToString(), coins.ToString());

            if (test)
            {
                OpenWinPopup();
            }
            else
            {
                StartCoroutine(AnimationWin());
            }
        }
    }

    /// <summary>
    /// Thirteen rounds, one per rank in a suit. Each round takes a transform from every foundation
    /// and unparents it. It then flags the card as won and gives it a Rigidbody2D with gravity 2
    /// and a random impulse. The integer Range calls give x from -6 to 2 and y from 3 to 5.
    /// </summary>
    private IEnumerator AnimationWin()
    {
        for (int z = 0; z < 13; z++)
        {
            for (int i = 0; i < placeAController.countPlaces; i++)
            {
                var child = placeAController.GetTransformChild(i);
                child.GetComponent<CardObjectView>().isWin = true;
                child.parent = null;
                Rigidbody2D rigidbody = child.gameObject.AddComponent<Rigidbody2D>();
                rigidbody.gravityScale = 2f;
                rigidbody.AddForce(new Vector2(UnityEngine.Random.Range(-6, 3), UnityEngine.Random.Range(3, 6)), ForceMode2D.Impulse);
            }

            // The staggered delay between rounds spreads the cards out. After the last round, a
            // fixed 2 s wait lets them fall before the block is hidden and the popup shows.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f, 0.5f));
        }

        yield return new WaitForSeconds(2f);
        blockObject.SetActive(false);
        OpenWinPopup();
    }

    private void OpenWinPopup()
    {
        SoundsController.instance.AnimationVolumeMusic(SoundsController.EMusicType.Game, -1, 1.5f);
        SoundsController.instance.PlaySound(SoundsController.ESoundType.LevelComplete);

        winUI.SetActive(true);
    }

    /// <summary>
    /// Restarting sets the target scene type before loading "Splash", so that scene can route back
    /// into the game.
    /// </summary>
    public void ReloadLevel()
    {
		AdSDK.SendEvent("game.restart");
        LoadingScene.type = LoadingScene.ESceneType.Game;
        SceneManager.LoadScene("Splash");
    }

    /// <summary>
    /// Gathers every move it can find into objects, which it appends to and does not clear. It then
    /// picks one at random into obj and returns whether any were found. The fourth HelpObject
    /// argument is true only for moves from the waste card, whose source is the deck's other
    /// position rather than a card view.
    /// </summary>
    public bool HelpPoint(ref BoostController.HelpObject obj, ref List<BoostController.HelpObject> objects)
    {
        bool result = false;
        var deck = deckController.GetModelOther();
        var basePlaces = basePlaceController.GetModels();
        var placesA = placeAController.GetModels();

        if (deck.GetCount() > 0)
        {
            // The pile models are read by taking the top card and adding it straight back. Every
            // peek below follows this pattern, so the models end unchanged.
            var deckCard = deck.GetCard();
            deck.AddCard(deckCard);

            for (int i = 0; i < basePlaceController.countPlaces; i++)
            {
                if (basePlaceController.isApply(deckCard, i))
                {
                    // Waste top card onto any tableau pile or foundation that accepts it.
                    objects.Add(new BoostController.HelpObject(null, deckController.GetOtherPosition(), basePlaceController.GetPosNumber(i), true));
                }
            }

            for (int i = 0; i < placeAController.countPlaces; i++)
            {
                if (placeAController.isApply(deckCard, i))
                {
                    objects.Add(new BoostController.HelpObject(null, deckController.GetOtherPosition(), placeAController.GetPosNumber(i), true));
                }
            }
        }

        // For each non-empty pile i, the first inner loop looks for cards on other piles that can
        // be moved onto i's top card. The second inner loop looks for where i's top card itself
        // can go.
        for (int i = 0; i < basePlaceController.countPlaces; i++)
        {
            var place = basePlaces[i];

            if (place.GetCount() > 0)
            {
                // Смотрим верхнюю карту
                var card = place.GetCard();
                place.AddCard(card);

                // Ищем место для карты
                for (int j = 0; j < basePlaceController.countPlaces; j++)
                {
                    var checkApplyPlaceModel = basePlaces[j];
                    // Если на проверяемом месте есть карта
                    if (checkApplyPlaceModel.GetCount() > 0)
                    {
                        var checkApplyCard = checkApplyPlaceModel.GetCard();
                        checkApplyPlaceModel.AddCard(checkApplyCard);

                        // Only piles whose top is lower than i's top can supply a run. When i is
                        // compared with itself, the equal numbers skip this branch.
                        if (checkApplyCard.number < card.number)
                        {
                            if (checkApplyCard.number + 1 == card.number)
                            {
                                if (basePlaceController.isApply(checkApplyCard, i))
                                {
                                    var checkCardView = basePlaceController.GetCardViewAtPos(j, checkApplyPlaceModel.GetCount());
                                    objects.Add(new BoostController.HelpObject(checkCardView, checkCardView.transform.position, basePlaceController.GetPosNumber(i), false));
                                }
                            }
                            else if (checkApplyCard.number + 1 < card.number)
                            {
                                // The top is more than one rank below, so the search walks down
                                // pile j through open cards that are still below card.number. This
                                // finds the deepest card of the run. Example: pile j from top is
                                // 5, 6, 7 (open) and 9, and card is 8. The walk stops at 9 with
                                // lastCard = 7 and countChecked = 2.
                                Stack<CardModel> stackRollNumberCards = new Stack<CardModel>();
                                stackRollNumberCards.Push(checkApplyPlaceModel.GetCard());

                                int countChecked = 0;
                                CardModel lastCard = checkApplyCard;
                                while (checkApplyPlaceModel.GetCount() > 0)
                                {
                                    var tempCard = checkApplyPlaceModel.GetCard();
                                    stackRollNumberCards.Push(tempCard);

                                    if (tempCard.number < card.number && tempCard.isOpen)
                                    {
                                        lastCard = tempCard;
                                        countChecked++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                // Popping the stack puts the removed cards back in their original
                                // order, including the card that ended the walk.
                                while (stackRollNumberCards.Count > 0)
                                {
                                    checkApplyPlaceModel.AddCard(stackRollNumberCards.Pop());
                                }

                                if (countChecked > 0)
                                {
                                    if (basePlaceController.isApply(lastCard, i))
                                    {
                                        // Views are addressed 1-based from the pile bottom, and
                                        // GetCount() is the top. In the example the count is 4, so
                                        // position 4 - 2 = 2 is the 7 that heads the run.
                                        var checkCardView = basePlaceController.GetCardViewAtPos(j, checkApplyPlaceModel.GetCount() - countChecked);
                                        objects.Add(new BoostController.HelpObject(checkCardView, checkCardView.transform.position, basePlaceController.GetPosNumber(i), false));
                                    }
                                }
                            }
                        }
                    }
                    // Если место пустое
                    else
                    {
                        // И карта не лежащая отдельно - добавляем это место в список
                        if (basePlaceController.isApply(card, j) && place.GetCount() > 1)
                        {
                            var cardView = basePlaceController.GetCardViewAtPos(i, place.GetCount());
                            objects.Add(new BoostController.HelpObject(cardView, cardView.transform.position, basePlaceController.GetPosNumber(j), false));
                        }
                    }
                }

                for (int j = 0; j < placeAController.countPlaces; j++)
                {
                    if (placeAController.isApply(card, j))
                    {
                        // Top card of pile i onto any foundation that accepts it.
                        var cardView = basePlaceController.GetCardViewAtPos(i, place.GetCount());
                        objects.Add(new BoostController.HelpObject(cardView, cardView.transform.position, placeAController.GetPosNumber(j), false));
                    }
                }
            }
            else
            {
                // For an empty pile i, the same run search runs with the King rank as the bound in
                // place of a top card. isApply then decides whether the run's deepest card may
                // start the empty pile.
                for (int j = 0; j < basePlaceController.countPlaces; j++)
                {
                    var checkApplyPlaceModel = basePlaces[j];

                    if (checkApplyPlaceModel.GetCount() > 0)
                    {
                        var checkApplyCard = checkApplyPlaceModel.GetCard();
                        checkApplyPlaceModel.AddCard(checkApplyCard);

                        if (checkApplyCard.number < CardModel.ECardNumer.number_K)
                        {
                            if (checkApplyCard.number + 1 == CardModel.ECardNumer.number_K)
                            {
                                if (basePlaceController.isApply(checkApplyCard, i))
                                {
                                    var checkCardView = basePlaceController.GetCardViewAtPos(j, checkApplyPlaceModel.GetCount());
                                    objects.Add(new BoostController.HelpObject(checkCardView, checkCardView.transform.position, basePlaceController.GetPosNumber(i), false));
                                }
                            }
                            else if (checkApplyCard.number + 1 < CardModel.ECardNumer.number_K)
                            {
                                Stack<CardModel> stackRollNumberCards = new Stack<CardModel>();
                                stackRollNumberCards.Push(checkApplyPlaceModel.GetCard());

                                int countChecked = 0;
                                CardModel lastCard = checkApplyCard;
                                while (checkApplyPlaceModel.GetCount() > 0)
                                {
                                    var tempCard = checkApplyPlaceModel.GetCard();
                                    stackRollNumberCards.Push(tempCard);

                                    if (tempCard.number < CardModel.ECardNumer.number_K && tempCard.isOpen)
                                    {
                                        lastCard = tempCard;
                                        countChecked++;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                while (stackRollNumberCards.Count > 0)
                                {
                                    checkApplyPlaceModel.AddCard(stackRollNumberCards.Pop());
                                }

                                if (countChecked > 0)
                                {
                                    if (basePlaceController.isApply(lastCard, i))
                                    {
                                        var checkCardView = basePlaceController.GetCardViewAtPos(j, checkApplyPlaceModel.GetCount() - countChecked);
                                        objects.Add(new BoostController.HelpObject(checkCardView, checkCardView.transform.position, basePlaceController.GetPosNumber(i), false));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Top card of each foundation back onto any tableau pile that accepts it.
        for (int i = 0; i < placeAController.countPlaces; i++)
        {
            var place = placesA[i];
            if (place.GetCount() > 0)
            {
                var lastCard = place.GetCard();
                place.AddCard(lastCard);

                for (int j = 0; j < basePlaceController.countPlaces; j++)
                {
                    if (basePlaceController.isApply(lastCard, j))
                    {
                        var cardView = placeAController.GetCardViewAtPos(i, place.GetCount());
                        objects.Add(new BoostController.HelpObject(cardView, cardView.transform.position, basePlaceController.GetPosNumber(j), false));
                    }
                }
            }
        }

        if (objects.Count > 0)
        {
            // The random pick means repeated hint requests on the same position can point at
            // different moves.
            obj = objects[UnityEngine.Random.Range(0, objects.Count)];
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Reshuffles the deck, the waste except its top card, and the closed tableau cards together.
    /// Each group keeps its size. Tableau cards with isOpen true stay in place, on top of the
    /// refilled closed cards.
    /// </summary>
    public void ShuffleAction()
    {
        var deckModel = deckController.GetDeckModel();
        var otherModel = deckController.GetModelOther();

        int countDeck = deckModel.GetCount();
        int countOther = otherModel.GetCount();

        List<CardModel> list = new List<CardModel>();

        while (deckModel.GetCount() > 0)
        {
            list.Add(deckModel.GetCard());
        }

        // The first card taken from the waste is its top card. It is held aside and left out of
        // countOther, so it returns to the top of the waste unchanged.
        CardModel temp = null;
        while (otherModel.GetCount() > 0)
        {
            var card = otherModel.GetCard();
            if (temp == null)
            {
                temp = card;
                countOther--;
                continue;
            }
            list.Add(card);
        }

        int[] countOpen = new int[basePlaceController.countPlaces];
        List<Stack<CardModel>> stackNoOpenCards = new List<Stack<CardModel>>();
        for (int i = 0; i < basePlaceController.countPlaces; i++)
        {
            PlaceModel<CardModel> model = basePlaceController.GetModels()[i];
            Stack<CardModel> noOpen = new Stack<CardModel>();

            // Cards are popped top-first. Kept cards go onto noOpen, so its top ends up as the
            // deepest kept card, and popping later rebuilds their original order.
            while (model.GetCount() > 0)
            {
                var card = model.GetCard();
                if (card.isOpen)
                {
                    noOpen.Push(card);
                    continue;
                }
                else
                {
                    // Closed tableau cards enter the pool with isOpen set true. Cards dealt back
                    // into the tableau below get isOpen false, whatever pool they came from.
                    card.isOpen = true;
                    list.Add(card);
                    countOpen[i]++;
                }
            }

            stackNoOpenCards.Add(noOpen);
        }

        // The pool size equals countDeck + countOther + the sum of countOpen, so the refill loops
        // below use it up exactly. Example: 10 deck cards, 4 waste cards and 3 closed cards give
        // 10 + 3 + 3 = 16, with the waste top held apart.
        Shuffle(ref list);

        // Deck
        for (int i = 0; i < countDeck; i++)
        {
            // Drawing from index 0 of the already shuffled list keeps the shuffle's order.
            deckModel.AddCard(list[0]);
            list.RemoveAt(0);
        }

        // Other
        for (int i = 0; i < countOther; i++)
        {
            otherModel.AddCard(list[0]);
            list.RemoveAt(0);
        }
        
        // Other
        if (temp != null)
        {
            otherModel.AddCard(temp);
        }

        // BasePlace
        for (int i = 0; i < basePlaceController.countPlaces; i++)
        {
            // Открытые карты
            for (int k = 0; k < countOpen[i]; k++)
            {
                var card = list[0];
                card.isOpen = false;
                // Refilled closed cards go to the bottom of each pile first, matching where they
                // were taken from.
                basePlaceController.GetModels()[i].AddCard(card);
                list.RemoveAt(0);

                // Жесткое
                basePlaceController.GetCardViewAtPos(i, k + 1).SetObject(card);
            }

            // Закрытые карты
            var model = stackNoOpenCards[i];
            for (int k = 0, count = model.Count; k < count; k++)
            {
                var card = model.Pop();
                basePlaceController.GetModels()[i].AddCard(card);

                // Kept open cards sit above the countOpen[i] refilled ones, so their view
                // positions start at countOpen[i] + 1. SetObject rebinds each existing view to its
                // new model.
                basePlaceController.GetCardViewAtPos(i, countOpen[i] + k + 1).SetObject(card);
            }
        }
    }

    /// <summary>
    /// Removes the waste's top card and refreshes the deck view. AddDeckOtherCard is its inverse.
    /// </summary>
    public CardModel GetDeckOtherCard()
    {
        var result = deckController.GetModelOther().GetCard();
        deckController.UpdateDeckView();
        return result;
    }

    public void AddDeckOtherCard(CardModel card)
    {
        deckController.GetModelOther().AddCard(card);
        deckController.UpdateDeckView();
    }

    /// <summary>
    /// Unlike OnMovesUpdate, this adds any count to moves without running a win check.
    /// </summary>
    public void AddMoves(int count)
    {
        moves += count;
        uiState.UpdateMoves(moves);
    }

	/// <summary>
	/// Writes the current allCards order as a level file under
	/// Application.dataPath/Resources/Levels/BaseWorld. This is the same folder and name pattern
	/// that LoadCards loads through Resources, so a saved layout reproduces the same deal.
	/// </summary>
	public void SaveCardLayout(int numberLevel)
	{
		var path = Application.dataPath + "/Resources/Levels/BaseWorld/Level_" + numberLevel + ".txt";
		Debug.Log(path);
		StreamWriter writer = File.CreateText(path);
		StringBuilder json = new StringBuilder("{\n");
		json.Append("\"allCards\" : [\n");
		int count = 0;
		foreach (var unit in allCards)
		{
			if (count > 0)
			{
				json.Append(",\n");
			}
			// Entries are joined with ",\n" and each is produced by JsonUtility. The whole text is
			// assembled by hand to match CardArrayJson's shape.
			json.Append(JsonUtility.ToJson(new CardTypeJson((int)unit.type, (int)unit.number)));
			count++;
		}
		json.Append("\n]\t");
		json.Append("\n}");
		writer.Write(json.ToString());
		writer.Close();
	}

	public void LoadCards(ref List<CardModel> list)
	{
		// The asset is looked up by the current MapController.numberLevel with no extension. If no
		// such asset exists, Resources.Load returns null and the .text access throws.
		var file = Resources.Load<TextAsset>("Levels/BaseWorld/Level_" + MapController.numberLevel);
		var cardList = JsonUtility.FromJson<CardArrayJson>(file.text);
		foreach (var unit in cardList.allCards)
		{
			// Entries are appended in file order. LoadedResources relies on that order to split
			// deck from tableau.
			allCards.Add(new CardModel((CardModel.ECardNumer)unit.cardNumber, (CardModel.ECardType)unit.cardType, false));
		}


	}

    /// <summary>
    /// Forces the win path with test set to true. It records results and opens the popup
    /// immediately, with no fall animation.
    /// </summary>
    public void TestWin()
    {
        IsWin(true);
    }


}
}
