/*
 * Represents one grid cell: a clickable sprite whose color and shape come from SharedData by index
 * and whose clicks go to its Interface by item number. Interface calls Init once, then sets color,
 * shape, visibility, touchability and opacity. StartDimAnimation runs a short fade down to 25%
 * opacity, a pause and a fade back up, stepped each frame in Update; an outside SetOpacity call
 * cancels it.
 */
using UnityEngine;

public class Item : MonoBehaviour {

	Interface m_interface;
	int m_itemNum;
	int m_colorIndex;
	int m_shapeIndex;
	int m_blinkCounter;
	bool m_blink;
	bool m_blinkFlag; // just switches for toggle effect

	Color m_RGBColor;


	bool m_touchable;
	SpriteRenderer m_renderer;

	enum DimAnimationState
	{
		None,
		Dimming,
		Waiting,
		UnDimming
	}
	private const float c_dimAnimFadeDuration = .1f;
	private const float c_dimAnimWaitDuration = .1f;
	private const float c_dimMinOpacity = 0.25f;
	private float m_dimAnimTimer;
	private DimAnimationState m_dimAnimState;

	SharedData m_sharedData;
	void Awake()
	{
		// must look up in Awake in order
		m_renderer = GetComponent<SpriteRenderer>();
	}

	// Update is called once per frame
	void Update () {
		
		// The timer counts down only while positive and can end slightly below zero, so each state
		// tests <= 0 before moving on.
		if (m_dimAnimTimer > 0) m_dimAnimTimer -= Time.deltaTime;

		switch (m_dimAnimState)
		{
			case DimAnimationState.Dimming:
				if (m_dimAnimTimer <= 0) {
					SetOpacity (c_dimMinOpacity, false);
					m_dimAnimState = DimAnimationState.Waiting;
					m_dimAnimTimer = c_dimAnimWaitDuration;
				}
				else {
					// Gives the fraction of the fade elapsed. For example, 0.05 s left gives 0.5,
					// so opacity is 1 - 0.5 * 0.75 = 0.625. Passing false keeps the animation
					// running.
					float dimAmount = (c_dimAnimFadeDuration - m_dimAnimTimer) / c_dimAnimFadeDuration;
					SetOpacity (1 - dimAmount * (1 - c_dimMinOpacity), false);
				}
				break;
			case DimAnimationState.Waiting:
				if (m_dimAnimTimer <= 0) {
					m_dimAnimState = DimAnimationState.UnDimming;
					m_dimAnimTimer = c_dimAnimFadeDuration;
				}
				break;
			case DimAnimationState.UnDimming:
				if (m_dimAnimTimer <= 0) {
					m_dimAnimState = DimAnimationState.None;
					SetOpacity (1, false);
				}
				else {
					float dimAmount = (c_dimAnimFadeDuration - m_dimAnimTimer) / c_dimAnimFadeDuration;
					// Mirrors the dimming step: opacity runs from 0.25 at the start of the fade
					// back up to 1 at its end.
					SetOpacity (1 - (1 - dimAmount) * (1 - c_dimMinOpacity), false);
				}
				break;
		}
	}
	
	void OnMouseDown()
	{
		// Clicks are ignored before Init or while the item is untouchable.
		if(m_interface != null && m_touchable)
		{
			m_interface.ItemPress(m_itemNum);
		}
	}

	

	// initialization /////
	public void Init( SharedData data, int itemNum, Interface theInterface, bool needSetScale)
	{
		m_sharedData = data;
		m_itemNum = itemNum;
		m_interface = theInterface;

		if(needSetScale)
		{
			// Scales x and y to 100 times SharedData.ScaleFactor; Interface passes false, so grid
			// items keep their editor scale.
			GetComponent< Renderer >().transform.localScale = 
				new Vector3( 100f * m_sharedData.ScaleFactor , 
					100f * m_sharedData.ScaleFactor , 
					0 );			
		}
	}


	public int GetItemNum()
	{
		return m_itemNum;
	}
	
	public void SetColorIndex(int colorNum)
	{
		m_colorIndex = colorNum;
		m_RGBColor = m_sharedData.GetGameColor( colorNum );
		// Replaces the whole color, alpha included, so any earlier opacity is overwritten by the
		// game color's alpha.
		m_renderer.color =  m_RGBColor ;
	}

	public void SetColor(Color color)
	{
		m_RGBColor = color;
		m_renderer.color =  color ;
	}
	
	public int GetColorIndex()
	{
		return m_colorIndex;
	}
	
	public void SetShapeIndex(int shapeNum)
	{
		m_shapeIndex = shapeNum;
		m_renderer.sprite = m_sharedData.GetGameShape( m_shapeIndex );
	}
	
	public int GetShapeIndex()
	{
		return m_shapeIndex;
	}

	public void SetVisible( bool visible)
	{
		 m_renderer.enabled = visible;
	}

	public void SetOpacity( float opacity, bool interruptDimAnimation = true)
	{
		Color c = m_renderer.color;
		c.a = opacity;
		m_renderer.color = c;

		if(interruptDimAnimation) {
			m_dimAnimState = DimAnimationState.None;
		}
	}

	public void SetTouchable( bool touchable)
	{
		m_touchable = touchable;
	}


	public void StartDimAnimation()
	{
		// note: this will start the animation over again if it interrupts itself
		// (since it can if dimWithNonClickedVar - see LevelConditions)
		SetOpacity( 1f );	// start the dim animation from fullbright
		// Must come after SetOpacity, which resets the state to None.
		m_dimAnimState = DimAnimationState.Dimming;
		m_dimAnimTimer = c_dimAnimFadeDuration;
	}


}
