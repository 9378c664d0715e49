using UnityEngine;

/// <summary>
/// Статичный класс для доступа к информации из PlayerPrefs 
/// </summary>
public static class InfoLevels
{
	/// <summary>
	/// Indexed by the ETypePoints value, so entries must stay in enum order: DeckToBase gives 5 and
	/// NewDeck gives -15. An enum member added without a matching entry here makes GetPoints throw
	/// IndexOutOfRangeException.
	/// </summary>
	static int[] _pointsCount = new int[] { 5, 10, 10, 5, -10, -15, };

	/// <summary>
	/// Количество очков за то или иное действие
	/// </summary>
	public enum ETypePoints
	{
		/// <summary>
		/// Колода -> база
		/// </summary>
		DeckToBase,
		/// <summary>
		/// Колода -> ТоА 
		/// </summary>
		DeckToA,
		/// <summary>
		/// База -> ТоА
		/// </summary>
		BaseToA,
		/// <summary>
		/// Открывание карты 
		/// </summary>
		OpenCard,
		/// <summary>
		/// TOA -> база
		/// </summary>
		AToBase, 
		/// <summary>
		/// Отсчитывание новой колоды
		/// </summary>
		NewDeck,
	}

	/// <summary>
	/// Класс информации о лвлах
	/// </summary>
	public class LevelInfo
	{
		/// <summary>
		/// Кол-во звёзд
		/// </summary>
		public int countStars;
		/// <summary>
		/// Открыт ли уровень?
		/// </summary>
		public bool isOpen;
		/// <summary>
		/// Лучший счёт
		/// </summary>
		public int bestScore;
		/// <summary>
		/// Лучшее время
		/// </summary>
		public long bestTime;

		public LevelInfo(int countStars, bool isOpen, int bestScore, long bestTime)
		{
			this.countStars = countStars;
			this.isOpen = isOpen;
			this.bestScore = bestScore;
			this.bestTime = bestTime;
		}
	}

	/// <summary>
	/// Задать настройку для указанного лвла
	/// </summary>
	public static void SetLevelInfo(LevelInfo info, int numberLevel)
	{
		string json = JsonUtility.ToJson(info);

		// GetLevelInfo must read this same "BaseWorld_" plus level number key.
		PlayerPrefs.SetString("BaseWorld_" + numberLevel, json);
	}

	/// <summary>
	/// Получить информацию об лвле
	/// </summary>
	public static LevelInfo GetLevelInfo(int numberLevel)
	{
		// With no stored record, this default yields a closed level with zero stars and score, and
		// bestTime -1, which StartView shows as "-".
		string json = PlayerPrefs.GetString("BaseWorld_" + numberLevel, "{\"countStars\" : 0, \"isOpen\" : false, \"bestScore\" : 0, \"bestTime\" : -1}");
		return JsonUtility.FromJson<LevelInfo>(json);
	}

	/// <summary>
	/// Получить количество очков для указанного действия
	/// </summary>
	public static int GetPoints(ETypePoints type)
	{
		return _pointsCount[(int)type];
	}
}
