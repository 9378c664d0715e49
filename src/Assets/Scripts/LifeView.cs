/*
 * Shows the current life count as a row of images plus a text label, kept as one scene-wide
 * instance reachable through a static field.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeView : MonoBehaviour
{
    public static LifeView instance;

    [SerializeField]
    private Sprite[] lifeStates = null;

    [SerializeField]
    private Text textLife = null;

    [SerializeField]
    private Image[] lifeImages = null; 

    void Awake()
    {
        // The first instance claims the static slot; any later copy destroys its whole GameObject
        // immediately.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

	void Start ()
    {
        UpdateImagesLifes();
    }
	
	void Update ()
    {
		
	}

    private void FixedUpdate()
    {
        
    }

    /// <summary>
    /// Убрать/добавить жизни
    /// </summary>
    public void UpdateImagesLifes()
    {
        int countLifes = LifeController.instance.GetCountLifes();
        for (int i = 0; i < lifeImages.Length; i++)
        {
            // Images with an index below the life count get lifeStates[1] and the rest get
            // lifeStates[0]; for example, 3 lives across 5 images gives indices 0–2 lifeStates[1].
            lifeImages[i].sprite = i < countLifes ? lifeStates[1] : lifeStates[0];
        }
    }

    /// <summary>
    /// Обновить текст
    /// </summary>
    public void UpdateTextLifes(string text)
    {
        textLife.text = text;
    }
}
