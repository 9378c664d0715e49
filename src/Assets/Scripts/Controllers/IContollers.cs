using UnityEngine;

/// <summary>
/// Интерфейс для контроллеров, применение/удаление карты для них
/// </summary>
public interface IContollers
{
    void ApplyObject(CardObjectView view, CardObjectView.PlaceCard previourPlace, CardObjectView.PlaceCard currentPlace);

    bool isApply(CardObjectView view, GameObject objPlace);

    int GetNumberObjectPlace(GameObject obj);

    BackMoveController.ETypeBackMove GetPlace();

}
