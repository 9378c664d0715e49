/*
 * Loads the card atlas, card backs and place prefab for the Game scene, then fills an inactive
 * pool with 52 card objects and raises OnCompleteLoading, which other controllers wait on before
 * building their piles. Cards leave the pool through GetCardPrototype and come back through
 * AddCardPrototype.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// Класс, отвечающий за подгрузку ресурсов
/// </summary>
public class ResourcesController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; a second copy destroys its game object.
    /// </summary>
    public static ResourcesController instance;

    private const string pathGraphics       = "Graphics/";
    private const string pathPrefabs        = "Prefabs/";
    private const string pathCards          = "Cards/";
    private const string pathShirts         = "Shirts/";
    private const string pathCardPrototype  = "CardObjectView";
    private const string pathPlaceView      = "PlaceView";
    private const string pathShirtNotCardName= "play/base_01";

    private const string pathLevel       = "Level";

    //В этом массиве имена файлов для атласов для разных дисплеев
    private string[] pathNamesCards = { "cards_01", "cards_02" };

    //В этом массиве имена файлов для задних крышек для разных дисплеев
    private string[] pathNamesShirts = { "cover_01", string.Empty };

    #region Ссылки на ресурсы
    public Sprite[] atlasCards;
    public Sprite cardShirtSprite;
    public Sprite cardShirtNotCardSprite;

    public GameObject placeView;
    #endregion

    #region Ссылки для объектов
    //Родительский объект для префабов карт
    private GameObject parentCardsPrototype;

    //Стэк с префабами карт
    private Stack<GameObject> cardsPrototype;

    public delegate void CompleteLoading();
    public event CompleteLoading OnCompleteLoading;

    public delegate void CardCreateDelegate(GameObject card);
    public event CardCreateDelegate OnCreateCard;
    #endregion


    #region Инифиализация
    private void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(gameObject);
        }

        instance = this;
    }

    private IEnumerator Start()
    {
        // Only the Game scene starts loading; in any other scene this Start does not lead to
        // OnCompleteLoading.
        switch (SceneManager.GetActiveScene().name)
        {
            case "Game":
                StartCoroutine(LoadingGameScene());
                break;
        }
        yield return null;
    }

    private void Update()
    {

    }
    #endregion

    #region Загрузка ресурсов
    private IEnumerator LoadingGameScene()
    {
        float width = Screen.width;
        
        // Screens at least 1024 pixels wide use the first atlas name, narrower ones the second: a
        // width of 800 picks index 1.
        atlasCards = Resources.LoadAll<Sprite>(pathGraphics + pathCards + pathNamesCards[(width >= 1024 ? 0 : 1)]);
        // Resources.Load is synchronous, so each yield only waits one frame before the next load.
        yield return atlasCards;

        cardShirtSprite = Resources.Load<Sprite>(pathGraphics + pathShirts + pathNamesShirts[0]);
        yield return cardShirtSprite;

        placeView = Resources.Load<GameObject>(pathPrefabs + pathPlaceView);
        yield return placeView;

        cardShirtNotCardSprite = Resources.Load<Sprite>(pathGraphics + pathShirtNotCardName);
        yield return cardShirtNotCardSprite;

        StartCoroutine(LoadingCardsPrototypes());
    }

    private IEnumerator LoadingCardsPrototypes()
    {
        // The pool parent is inactive, so pooled cards stay hidden under it.
        parentCardsPrototype         = new GameObject();
        parentCardsPrototype.name    = "Pool";
        parentCardsPrototype.SetActive(false);
        cardsPrototype               = new Stack<GameObject>();

        GameObject card = Resources.Load<GameObject>(pathPrefabs + pathCardPrototype);
        yield return card;

        // One object per card of a 52-card deck; OnCreateCard subscribers see each copy before it
        // is pooled.
        for (int i = 0; i < 52; i++)
        {
            GameObject copy = Instantiate(card);
            if (OnCreateCard != null) OnCreateCard(copy);
            AddCardPrototype(copy);
        }

        // Raised only after all 52 copies are pooled, so listeners can take cards from the pool at
        // once.
        if (OnCompleteLoading != null) OnCompleteLoading();
    }
    #endregion


    #region Методы
    //Работа со списком префабов карты
    public void AddCardPrototype(GameObject obj)
    {
        // Reparenting under the pool and deactivating makes a returned card ready for
        // GetCardPrototype again.
        obj.transform.parent = parentCardsPrototype.transform;
        obj.SetActive(false);
        cardsPrototype.Push(obj);
    }

    public GameObject GetCardPrototype()
    {
        // Stack.Pop throws when the pool is empty; the card comes back detached but still
        // inactive, so the caller has to activate it.
        GameObject card = cardsPrototype.Pop();
        card.transform.parent = null;
        return card;
    }

    /// <summary>
    /// Возвращает спрайт карты
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public Sprite GetSpriteCard(CardModel card)
    {
        //В атласе карты идут по мастям в порядке их следования в перечислении,
        //в каждой масти по 13 карт.
        return atlasCards[(int)card.number + ((int)card.type) * 13];
    }
    #endregion
}
