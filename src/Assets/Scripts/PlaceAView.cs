using UnityEngine;

/// <summary>
/// Вью мест карт A (четыре места для сборки мастей)
/// </summary>
public class PlaceAView : MonoBehaviour
{
    [SerializeField]
    private GameObject[] places;

    #region Методы
    /// <summary>
    /// Объекты мест (BoxCollider2D, ClickListener)
    /// </summary>
    public GameObject[] GetPlaces()
    {
        return places;
    }
    #endregion
}
