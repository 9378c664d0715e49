using UnityEngine;

/// <summary>
/// Вью основных мест для карт (семь стопок)
/// </summary>
public class BasePlacesView : MonoBehaviour
{
    private float startX = -4.5f;
    private float stepX = 1.5f;

    #region Методы
    /// <summary>
    /// Создаёт по объекту места на каждую модель, дочерними к этому объекту, в ряд
    /// </summary>
    public GameObject[] CreateView(PlaceModel<CardModel>[] models)
    {
        GameObject[] places = new GameObject[models.Length];
        for (int i = 0; i < models.Length; i++)
        {
            GameObject place = Instantiate(ResourcesController.instance.placeView) as GameObject;
            place.transform.SetParent(transform);
            place.transform.localPosition = new Vector3(startX + stepX * i, 0, 0);
            places[i] = place;
        }
        return places;
    }
    #endregion
}
