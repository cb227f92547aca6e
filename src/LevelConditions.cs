/// <summary>
/// Sets up the rules for each game level and fills an item grid to match them. SetUpGameParameters
/// must run first, once mode and skill are known. It fixes the standard-mode cycle start and size,
/// or the speed-mode base time, that the per-level setup reads. SetupLevel then clears the four
/// flag arrays, lets the current mode's setup choose the item counts, the time limit and how many
/// rules of each kind to draw, and calls GenerateRules to mark random colors and shapes.
/// GenerateNewItemGrid reads those flags to paint a list of items, and TestItem scores an item
/// against the same flags.
/// </summary>
public class LevelConditions
{
	/// <summary>
	/// Time limits per block of levels for Normal skill, where entry j applies to block j and each
	/// block past the end takes 90% of the one before. The Advanced and Expert tables start with
	/// the same values but run out sooner.
	/// </summary>
	private static float[] m_standardNormalTimeLimits = new float[6] { 45.0f, 20.0f, 15.0f, 10f, 7.5f, 5.0f };
	private static float[] m_standardAdvancedTimeLimits = new float[3] { 45.0f, 20.0f, 15.0f };
	private static float[] m_standardExpertTimeLimits = new float[2] { 45.0f, 20.0f };
	/// <summary>
	/// Highest level that SetUpLevelRulesChaos has a case for, exposed through LastChaosLevel.
	/// </summary>
	private const int c_lastChaosLevel = 15;

	private SharedData m_sharedData;

	/// <summary>
	/// Level number starting at 1, set by SetupLevel and read by the per-mode rule setup methods.
	/// </summary>
	private int m_currentLevel;
	private float m_baseSpeedModeTime;
	/// <summary>
	/// Levels per standard-mode cycle and the rule case the cycle starts from, both set by
	/// SetUpGameParameters and needed before any standard level is set up.
	/// </summary>
	private int m_standardLevelCycleSize;
	private int m_standardLevelCycleStart;

	/// <summary>
	/// Flags indexed by color or shape. The click arrays mark values that make an item correct and
	/// the not-click arrays mark values that make it an error.
	/// </summary>
	private bool[] m_clickColors = new bool[Globals.NumGameColors];
	private bool[] m_clickShapes = new bool[Globals.NumGameShapes];
	private bool[] m_notClickColors = new bool[Globals.NumGameColors];
	private bool[] m_notClickShapes = new bool[Globals.NumGameShapes];

	private int m_numItemsToClick;
	private int m_numItemsNotToClick;
	private int m_numClickColorRules;
	private int m_numNotClickColorRules;
	private int m_numClickShapeRules;
	private int m_numNotClickShapeRules;
	private float m_allowedTime;

	public float AllowedTime
	{
		get
		{
			return m_allowedTime;
		}
	}

	public int NumItemsToClick
	{
		get
		{
			return m_numItemsToClick;
		}
	}

	public bool[] ClickColors
	{
		get
		{
			// Returns the live array, so a caller's changes affect TestItem and the next grid.
			return m_clickColors;
		}
	}

	public bool[] NotClickColors
	{
		get
		{
			return m_notClickColors;
		}
	}

	public bool[] ClickShapes
	{
		get
		{
			return m_clickShapes;
		}
	}

	public bool[] NotClickShapes
	{
		get
		{
			return m_notClickShapes;
		}
	}

	public int LastChaosLevel
	{
		get
		{
			return c_lastChaosLevel;
		}
	}

	/// <summary>
	/// Keeps the SharedData whose mode, skill, tutorial state and random numbers the later calls
	/// read.
	/// </summary>
	public LevelConditions(SharedData sharedData)
	{
		m_sharedData = sharedData;
	}

	/// <summary>
	/// For Standard this picks the cycle and for Speed the base time. Any other mode, or a skill
	/// value with no case, leaves the fields as they were.
	/// </summary>
	public void SetUpGameParameters()
	{
		//standard mode
		if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Standard)
		{
			switch (m_sharedData.SkillLevel)
			{
				case Globals.SkillLevels.Normal:
					m_standardLevelCycleStart = 1;
					m_standardLevelCycleSize = 5;
					return;
				case Globals.SkillLevels.Advanced:
					m_standardLevelCycleStart = 5;
					m_standardLevelCycleSize = 5;
					return;
				case Globals.SkillLevels.Expert:
					m_standardLevelCycleStart = 8;
					m_standardLevelCycleSize = 5;
					return;
			}

		}
		else if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Speed)
		{
			switch (m_sharedData.SkillLevel)
			{
				case Globals.SkillLevels.Normal:
					m_baseSpeedModeTime = 10;
					return;
				case Globals.SkillLevels.Advanced:
					m_baseSpeedModeTime = 8;
					return;
				case Globals.SkillLevels.Expert:
					m_baseSpeedModeTime = 6;
					return;
			}
		}
	}

	/// <summary>
	/// Paints the items with colors and shapes that fit the current flags, so SetupLevel must run
	/// first. Items are picked in random order without repeats. The list needs at least
	/// m_numItemsToClick items plus the larger of m_numItemsNotToClick and the number of not-click
	/// values.
	/// </summary>
	public void GenerateNewItemGrid(System.Collections.Generic.List<Item> items)
	{
		int randomIndex;
		// Number of items that must test as Error. It drops by one for each mixed item, so the
		// items left over become pure error items.
		int itemsToUse = m_numItemsNotToClick;
		Item item;
		System.Collections.Generic.List<int> clickColIndexes = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> clickShapeIndexes = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> errorColIndexes = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> errorShapeIndexes = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> randomColIndexes = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> randomShapeIndexes = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> errorColDoubleToggle = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> errorShapeDoubleToggle = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> allItemIndexes = new System.Collections.Generic.List<int>();

		for (int i = 0; i < items.Count; i++)
		{
			allItemIndexes.Add(i);
		}

		// Puts each color into one list: not-click colors in randomColIndexes, click colors in
		// clickColIndexes, and colors with no rule in errorColIndexes. GenerateRules never marks
		// one color both ways, so each color lands in exactly one list.
		for (int i = 0; i < Globals.NumGameColors; i++)
		{
			if (!NotClickColors[i])
			{
				if (ClickColors[i])
				{
					clickColIndexes.Add(i);
				}
				else
				{
					errorColIndexes.Add(i);
				}
			}
			else
			{
				randomColIndexes.Add(i);
			}
		}

		for (int i = 0; i < Globals.NumGameShapes; i++)
		{
			if (!NotClickShapes[i])
			{
				if (ClickShapes[i])
				{
					clickShapeIndexes.Add(i);
				}
				else
				{
					errorShapeIndexes.Add(i);
				}
			}
			else
			{
				randomShapeIndexes.Add(i);
			}
		}

		// Mixed items pair a not-click value with a click value of the other kind. They still test
		// as Error, because TestItem checks the not-click flags last.
		if (randomColIndexes.Count + randomShapeIndexes.Count != 0)
		{
			// Example with both click kinds present: 9 items not to click, one not-click color and
			// one not-click shape give max(4, 2) = 4. The passes below queue that color twice and
			// that shape twice, alternating.
			int mixedItemCount = UnityEngine.Mathf.Max((itemsToUse / 2), randomColIndexes.Count + randomShapeIndexes.Count);

			while (mixedItemCount > 0)
			{
				// Each pass walks the random lists in turn until the count runs out. If neither
				// condition holds, mixedItemCount never falls and the loop does not end, so every level
				// with a not-click rule needs the matching click rule of the other kind.
				if (randomColIndexes.Count > 0 && clickShapeIndexes.Count > 0)
				{
					for (int i = 0; i < randomColIndexes.Count; i++)
					{
						mixedItemCount--;
						// The count is decremented before this check, so a loop stops without
						// adding once the count is spent. The total added therefore equals the
						// starting count.
						if (mixedItemCount < 0)
						{
							break;
						}
						errorColDoubleToggle.Add(randomColIndexes[i]);
					}
				}
				if (randomShapeIndexes.Count > 0 && clickColIndexes.Count > 0)
				{
					for (int i = 0; i < randomShapeIndexes.Count; i++)
					{
						mixedItemCount--;
						if (mixedItemCount < 0)
						{
							break;
						}
						errorShapeDoubleToggle.Add(randomShapeIndexes[i]);
					}
				}
			}
		}

		//100% correct items
		for (int i = 0; i < m_numItemsToClick; i++)
		{
			// Each correct item takes one click value and a no-rule value of the other kind. It
			// matches one click rule and no not-click rule.
			randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(allItemIndexes.Count);
			item = items[allItemIndexes[randomIndex]];
			allItemIndexes.Remove(allItemIndexes[randomIndex]);
			//toggle colour for toggle shape or visa versa
			randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(clickColIndexes.Count + clickShapeIndexes.Count);
			if (randomIndex < clickColIndexes.Count)
			{
				item.SetColorIndex(clickColIndexes[randomIndex]);
				item.SetShapeIndex(errorShapeIndexes[m_sharedData.GetRandomIntZeroToNotIncluding(errorShapeIndexes.Count)]);
			}
			else
			{
				randomIndex -= clickColIndexes.Count;
				item.SetShapeIndex(clickShapeIndexes[randomIndex]);
				item.SetColorIndex(errorColIndexes[m_sharedData.GetRandomIntZeroToNotIncluding(errorColIndexes.Count)]);
			}
		}

		//double toggle error on one correct (preferably not as they give the game away)
		while (errorColDoubleToggle.Count > 0)
		{
			// Each queued entry uses up one item: its not-click color is paired with a random
			// click shape, and the entry is taken off the front of the queue.
			randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(allItemIndexes.Count);
			item = items[allItemIndexes[randomIndex]];
			allItemIndexes.Remove(allItemIndexes[randomIndex]);
			item.SetColorIndex(errorColDoubleToggle[0]);
			item.SetShapeIndex(clickShapeIndexes[m_sharedData.GetRandomIntZeroToNotIncluding(clickShapeIndexes.Count)]);
			errorColDoubleToggle.RemoveAt(0);
			itemsToUse--;
		}

		while (errorShapeDoubleToggle.Count > 0)
		{
			randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(allItemIndexes.Count);
			item = items[allItemIndexes[randomIndex]];
			allItemIndexes.Remove(allItemIndexes[randomIndex]);
			item.SetColorIndex(clickColIndexes[m_sharedData.GetRandomIntZeroToNotIncluding(clickColIndexes.Count)]);
			item.SetShapeIndex(errorShapeDoubleToggle[0]);
			errorShapeDoubleToggle.RemoveAt(0);
			itemsToUse--;
		}

		//100% error items
		for (int i = 0; i < itemsToUse; i++)
		{
			// Pure error items take a not-click value and a fully random value of the other kind.
			// That random value may be a click one, which TestItem still scores as Error.
			randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(allItemIndexes.Count);
			item = items[allItemIndexes[randomIndex]];
			allItemIndexes.Remove(allItemIndexes[randomIndex]);
			randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(randomColIndexes.Count + randomShapeIndexes.Count);
			if (randomIndex < randomColIndexes.Count)
			{
				item.SetColorIndex(randomColIndexes[randomIndex]);
				item.SetShapeIndex(m_sharedData.GetRandomIntZeroToNotIncluding(Globals.NumGameShapes));
			}
			else
			{
				randomIndex -= randomColIndexes.Count;
				item.SetShapeIndex(randomShapeIndexes[randomIndex]);
				item.SetColorIndex(m_sharedData.GetRandomIntZeroToNotIncluding(Globals.NumGameColors));
			}

		}

		//set remaining items to neutral
		for (int i = 0; i < allItemIndexes.Count; i++)
		{
			// Each item still unpicked gets a no-rule color and a no-rule shape, so it tests as
			// Neutral.
			item = items[allItemIndexes[i]];
			item.SetColorIndex(errorColIndexes[m_sharedData.GetRandomIntZeroToNotIncluding(errorColIndexes.Count)]);
			item.SetShapeIndex(errorShapeIndexes[m_sharedData.GetRandomIntZeroToNotIncluding(errorShapeIndexes.Count)]);
		}
	}

	/// <summary>
	/// Clears every flag so that no rule carries over from the last level. A mode with no branch
	/// here leaves all flags false.
	/// </summary>
	public void SetupLevel(int level)
	{
		m_currentLevel = level;

		for (int i = 0; i < m_clickColors.Length; i++)
		{
			m_clickColors[i] = false;
			m_notClickColors[i] = false;
		}

		for (int i = 0; i < m_clickShapes.Length; i++)
		{
			m_clickShapes[i] = false;
			m_notClickShapes[i] = false;
		}

		if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Standard)
		{
			SetUpLevelRulesStandard();
		}
		else if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Speed)
		{
			SetUpLevelRulesSpeed();
		}
		else if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
		{
			SetUpLevelRulesChaos();
		}
	}

	/// <summary>
	/// Starts at Neutral, and each later check overwrites the earlier ones, so not-click flags beat
	/// click flags. A click color on a not-click shape gives Error, while a click color on a
	/// no-rule shape gives Correct.
	/// </summary>
	public Globals.ItemTestResult TestItem(Item itemToTest)
	{
		Globals.ItemTestResult returnValue = Globals.ItemTestResult.Neutral;
		if (ClickColors[itemToTest.GetColorIndex()])
		{
			//don't return as may be in error list
			returnValue = Globals.ItemTestResult.Correct;
		}
		if (ClickShapes[itemToTest.GetShapeIndex()])
		{
			returnValue = Globals.ItemTestResult.Correct;
		}
		if (NotClickColors[itemToTest.GetColorIndex()])
		{
			returnValue = Globals.ItemTestResult.Error;
		}
		if (NotClickShapes[itemToTest.GetShapeIndex()])
		{
			returnValue = Globals.ItemTestResult.Error;
		}

		return returnValue;
	}

	/// <summary>
	/// Outside the tutorial this draws indices without replacement from one pool for colors and one
	/// for shapes. Click and not-click rules of one kind never share an index, and their total for
	/// each kind must not exceed NumGameColors or NumGameShapes.
	/// </summary>
	private void GenerateRules()
	{
		if (m_sharedData.InTutorial)
		{
			// The tutorial uses color 0 as the click rule and shape 0 as the not-click rule,
			// whatever the counts say.
			m_clickColors[0] = true;
			m_notClickShapes[0] = true;
		}
		else
		{
			int randomIndex;
			System.Collections.Generic.List<int> indexList = new System.Collections.Generic.List<int>();

			for (int i = 0; i < Globals.NumGameColors; i++)
			{
				indexList.Add(i);
			}

			for (int i = 0; i < m_numClickColorRules; i++)
			{
				randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(indexList.Count);
				m_clickColors[indexList[randomIndex]] = true;
				indexList.RemoveAt(randomIndex);
			}

			for (int i = 0; i < m_numNotClickColorRules; i++)
			{
				randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(indexList.Count);
				m_notClickColors[indexList[randomIndex]] = true;
				indexList.RemoveAt(randomIndex);
			}

			System.Collections.Generic.List<int> shapeIndexList = new System.Collections.Generic.List<int>();
			for (int i = 0; i < Globals.NumGameShapes; i++)
			{
				shapeIndexList.Add(i);
			}

			for (int i = 0; i < m_numClickShapeRules; i++)
			{
				randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(shapeIndexList.Count);
				m_clickShapes[shapeIndexList[randomIndex]] = true;
				shapeIndexList.RemoveAt(randomIndex);
			}

			for (int i = 0; i < m_numNotClickShapeRules; i++)
			{
				randomIndex = m_sharedData.GetRandomIntZeroToNotIncluding(shapeIndexList.Count);
				m_notClickShapes[shapeIndexList[randomIndex]] = true;
				shapeIndexList.RemoveAt(randomIndex);
			}
		}

	}

	private void SetUpLevelRulesStandard()
	{
		m_numItemsToClick = 10;

		//work out time allowed
		//based on skill level
		int levelBlock = UnityEngine.Mathf.FloorToInt((float)(m_currentLevel - 1) / m_standardLevelCycleSize);
		float[] timeLimits;
		switch (m_sharedData.SkillLevel)
		{
			case Globals.SkillLevels.Normal:
				timeLimits = m_standardNormalTimeLimits;
				break;
			case Globals.SkillLevels.Advanced:
				timeLimits = m_standardAdvancedTimeLimits;
				break;
			case Globals.SkillLevels.Expert:
				timeLimits = m_standardExpertTimeLimits;
				break;
			default:
				timeLimits = m_standardNormalTimeLimits;
				break;
		}

		// Walks the table from block 0 up to levelBlock, so past the table's end each extra block
		// is scaled by 0.9. Normal level 12 with cycle size 5 gives block 2 and 15. Normal level
		// 31 gives block 6, so 5 × 0.9 = 4.5. Expert block 2 gives 20 × 0.9 = 18.
		for (int i = levelBlock, j = 0; i >= 0; i--, j++)
		{
			if (j < timeLimits.Length)
			{
				m_allowedTime = timeLimits[j];
			}
			else
			{
				m_allowedTime *= 0.9f;
			}
		}

		// Picks the rule case from the level's place in its cycle, shifted by the skill's start.
		// Normal level 7 gives (6 % 5) + 1 - 1 = 1, Advanced level 1 gives 0 + 5 - 1 = 4, and
		// Expert level 5 gives 4 + 8 - 1 = 11. The cycle size must be nonzero here, or the integer
		// modulo throws.
		switch (((m_currentLevel - 1) % m_standardLevelCycleSize) + m_standardLevelCycleStart - 1)
		{
			case 0:
				m_numItemsNotToClick = 5;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 1;
				break;
			case 1:
				m_numItemsNotToClick = 6;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			case 2:
				m_numItemsNotToClick = 7;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			case 3:
				m_numItemsNotToClick = 8;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 1;
				break;
			case 4:
				m_numItemsNotToClick = 9;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 1;
				break;
			case 5:
				m_numItemsNotToClick = 9;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 1;
				break;
			case 6:
				m_numItemsNotToClick = 9;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 2;
				break;
			case 7:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 1;
				break;
			case 8:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 2;
				break;
			case 9:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 2;
				break;
			case 10:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 3;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 2;
				break;
			case 11:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 3;
				break;
		}

		GenerateRules();
	}

	private void SetUpLevelRulesSpeed()
	{
		m_numItemsToClick = 10;
		m_allowedTime = m_baseSpeedModeTime;

		// Each level past 10 scales the time by 0.98, so Normal at level 13 gets 10 × 0.98³ ≈
		// 9.41.
		if (m_currentLevel > 10)
		{
			int sub = m_currentLevel - 10;

			while (sub > 0)
			{
				sub--;
				m_allowedTime *= 0.98f;
			}
		}

		// Odd levels use a click-color rule with not-click shapes, and even levels use a
		// click-shape rule with not-click colors. One more item not to click is added every two
		// levels.
		switch (m_currentLevel)
		{
			case 1:
				m_numItemsNotToClick = 5;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 1;
				break;
			case 2:
				m_numItemsNotToClick = 5;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			case 3:
				m_numItemsNotToClick = 6;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 1;
				break;
			case 4:
				m_numItemsNotToClick = 6;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			case 5:
				m_numItemsNotToClick = 7;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 2;
				break;
			case 6:
				m_numItemsNotToClick = 7;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			case 7:
				m_numItemsNotToClick = 8;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 2;
				break;
			case 8:
				m_numItemsNotToClick = 8;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			case 9:
				m_numItemsNotToClick = 9;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 2;
				break;
			case 10:
				m_numItemsNotToClick = 9;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 0;
				break;
			default:
				// Past level 10 the odd and even patterns carry on, each with 10 items not to
				// click.
				if (m_currentLevel % 2 != 0)
				{
					m_numItemsNotToClick = 10;
					m_numClickColorRules = 1;
					m_numNotClickColorRules = 0;
					m_numClickShapeRules = 0;
					m_numNotClickShapeRules = 2;
				}
				else
				{
					m_numItemsNotToClick = 10;
					m_numClickColorRules = 0;
					m_numNotClickColorRules = 2;
					m_numClickShapeRules = 1;
					m_numNotClickShapeRules = 0;
				}
				break;
		}

		GenerateRules();
	}

	/// <summary>
	/// No time limit is set here, so m_allowedTime keeps its earlier value. A level above 15
	/// matches no case and keeps the previous call's counts.
	/// </summary>
	private void SetUpLevelRulesChaos()
	{
		m_numItemsToClick = 10;

		switch (m_currentLevel)
		{
			case 1:
				m_numItemsNotToClick = 5;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 1;
				break;
			case 2:
				m_numItemsNotToClick = 6;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 1;
				break;
			case 3:
				m_numItemsNotToClick = 7;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 2;
				break;
			case 4:
				m_numItemsNotToClick = 8;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 2;
				break;
			case 5:
				m_numItemsNotToClick = 9;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 1;
				break;
			case 6:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 0;
				m_numClickShapeRules = 0;
				m_numNotClickShapeRules = 3;
				break;
			case 7:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 0;
				m_numNotClickColorRules = 3;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 0;
				break;
			case 8:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 2;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 3;
				break;
			case 9:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 3;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 1;
				break;
			case 10:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 1;
				m_numNotClickColorRules = 3;
				m_numClickShapeRules = 1;
				m_numNotClickShapeRules = 3;
				break;
			case 11:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 3;
				m_numNotClickColorRules = 1;
				m_numClickShapeRules = 3;
				m_numNotClickShapeRules = 1;
				break;
			case 12:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 3;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 3;
				break;
			case 13:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 3;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 2;
				m_numNotClickShapeRules = 3;
				break;
			case 14:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 3;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 3;
				m_numNotClickShapeRules = 3;
				break;
			case 15:
				m_numItemsNotToClick = 10;
				m_numClickColorRules = 3;
				m_numNotClickColorRules = 2;
				m_numClickShapeRules = 3;
				m_numNotClickShapeRules = 3;
				break;
		}

		GenerateRules();
	}

}
