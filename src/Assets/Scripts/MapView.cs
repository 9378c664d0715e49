/*
 * At Awake, rebuilds every child slot of this object into a fresh Level prefab and collects their
 * LevelView components, and reports its map variant.
 */
using UnityEngine;

public class MapView : MonoBehaviour
{
    public enum EMapType
    {
        Map1, Map2
    }

    [SerializeField]
    private EMapType type;

    public LevelView[] levelViews;

    private void Awake()
    {
        // Each direct child is one level slot, and levelViews[i] matches child i.
        int count = transform.childCount;
        levelViews = new LevelView[count];
        for (int i = 0; i < count; i++)
        {
            // The slot is emptied first by destroying its first child until none remain, so only
            // the new level stays.
            while (transform.GetChild(i).childCount > 0)
            {
                DestroyImmediate(transform.GetChild(i).GetChild(0).gameObject);
            }

            // The instance is parented to the slot, centred and set to unit scale before its
            // LevelView is stored.
            RectTransform level = Instantiate(Resources.Load<RectTransform>("Prefabs/Map/Level"));
            level.SetParent(transform.GetChild(i).GetComponent<RectTransform>());
            level.anchoredPosition = Vector2.zero;
            level.localScale = Vector3.one;
            levelViews[i] = level.GetComponent<LevelView>();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public EMapType GetMapType()
    {
        return type;
    }
}
