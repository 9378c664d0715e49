using UnityEngine;

/// <summary>
/// Вью колоды: закрытая колода (рубашка) и открытые карты
/// </summary>
public class DeckView : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer shirt;

    [SerializeField]
    private SpriteRenderer other;

    private DeckModel model;

    #region Инициализация
    /// <summary>
    /// Запомнить модель колоды и обновить вью
    /// </summary>
    public void InitModel(DeckModel model)
    {
        this.model = model;
        UpdateView();
    }
    #endregion

    #region Методы
    /// <summary>
    /// Обновить спрайты колоды и открытой карты
    /// </summary>
    public void UpdateView()
    {
        if (model == null) return;

        shirt.sprite = model.countDeckModel > 0
            ? ResourcesController.instance.cardShirtSprite
            : ResourcesController.instance.cardShirtNotCardSprite;

        CardModel card = model.ShowUpOtherCard();
        other.sprite = card != null ? ResourcesController.instance.GetSpriteCard(card) : null;
    }

    public ClickListener GetShirtListener()
    {
        return shirt.GetComponent<ClickListener>();
    }

    public ClickListener GetOtherListener()
    {
        return other.GetComponent<ClickListener>();
    }

    /// <summary>
    /// Мировая позиция открытых карт
    /// </summary>
    public Vector2 GetOtherPosition()
    {
        return other.transform.position;
    }
    #endregion
}
