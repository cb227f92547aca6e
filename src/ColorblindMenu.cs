/*
 * Lets the player choose exactly six of the twenty grid colors for the game. m_currentColorTable
 * has one entry per slot, holding a grid index or -1 when the slot is empty. Grid presses fill the
 * lowest empty slot, slot presses empty that slot, and each change goes to the BackgroundScroller
 * as a live preview. Save is interactable only while all six slots are filled. SavePress stores
 * the table in SharedData, while BackPress restores the scroller to the stored table without
 * saving.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ColorblindMenu : BaseMenu
{
    /// <summary>
    /// Both lists start empty despite the capacity argument; ShowMenu refills them.
    /// </summary>
    private List<int> m_initialColorTable = new List<int>(Globals.NumGameColors);
    private List<int> m_currentColorTable = new List<int>(Globals.NumGameColors);

    public Button m_saveButton;
    public List<ColorGridButton> m_gridButtons;
    public List<ColorSelectedButton> m_selectedButtons;

    private BackgroundScroller m_backgroundScroller;

    /// <summary>
    /// Count of non-empty slots. Every change to a slot adjusts it, and Save is enabled only when
    /// it equals NumGameColors.
    /// </summary>
    private int m_numSelected;

    protected override void Start()
    {
        base.Start();

        m_backgroundScroller = GetComponent<BackgroundScroller>();
    }

    /// <summary>
    /// Every menu hears the back event, so only the active, non-fading colorblind menu plays the
    /// sound and leaves.
    /// </summary>
    protected override void ExternalBackPress()
    {
        if (m_menuSystem.CurrentMenuState == Globals.MenuStates.ColorblindMenu && !m_menuSystem.IsFading)
        {
            base.ExternalBackPress();
            BackPress();
        }
    }

    /// <summary>
    /// Each opening starts from six empty slots rather than the saved selection, so the player must
    /// pick six colors or press Default before saving.
    /// </summary>
    public override void ShowMenu()
    {
        base.ShowMenu();

        // init the buttons
        for( int i = 0; i < Globals.NumColors; i++ )
        {
            m_gridButtons[i].Initialize(i, m_sharedData.GetRawColor(i), this );
        }

        // Kept only so that SavePress can detect a change.
        m_initialColorTable = m_sharedData.GetColorTableCopy();

        m_currentColorTable.Clear();

        for( int i = 0; i < Globals.NumGameColors; i++ )
        {
            m_currentColorTable.Add(-1);

            m_selectedButtons[i].Initialize(i, this );
        }

        m_numSelected = 0;

        // Empty slots use sprite flag true and white, and unchosen grid buttons use flag false.
        // Choosing a color swaps both flags.
        for ( int i = 0; i < m_currentColorTable.Count; i ++)
        {
            m_currentColorTable[i] = -1;

            m_selectedButtons[i].SetSprite(m_sharedData.GetColorButtonSprite(true));
            m_selectedButtons[i].SetColor(new Color (1.0f, 1.0f, 1.0f, 1.0f ));
        }

        for ( int i = 0; i < Globals.NumColors; i ++)
        {
            m_gridButtons[i].SetSprite(m_sharedData.GetColorButtonSprite(false));
        }

        // With every slot at -1, the background turns all white.
        m_backgroundScroller.UpdateColors(m_currentColorTable);

        m_saveButton.interactable = false;
    }

    public void ProcessGridPress(int num)
    {
        if (m_menuSystem.IsFading)
        { return; }

        // check if button already in list
        if (m_currentColorTable.Contains(num))
        {
            // make invalid for now
            m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Neutral);

            return;
        }

        // freeSpot stays -1 when all six slots are full, and the press then only plays a rejection
        // sound.
        int freeSpot = -1;

        // determine if there is a place for it
        for( int i = 0; i < Globals.NumGameColors; i++ )
        {
            if (m_currentColorTable[i] == -1)
            {
                freeSpot = i;
                break;
            }
        }

        // there is a free spot
        if ( freeSpot != -1 )
        {
            // make valid
            m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);

            m_numSelected ++;

            m_currentColorTable[freeSpot] = num;

            m_gridButtons[num].SetSprite(m_sharedData.GetColorButtonSprite(true));

            m_selectedButtons[freeSpot].SetSprite(m_sharedData.GetColorButtonSprite(false));
            m_selectedButtons[freeSpot].SetColor(m_sharedData.GetRawColor(num));

            m_backgroundScroller.UpdateColors(m_currentColorTable);
        }
        // there is no free spot
        else
        {
            // invalid
            m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MultiplierReset);
        }

        // Recomputed after every accepted or rejected press.
        if (m_numSelected == Globals.NumGameColors)
        {
            m_saveButton.interactable = true;
        }
        else
        {
            m_saveButton.interactable = false;
        }
    }

    public void ProcessSelectedPress(int num)
    {
        if (m_menuSystem.IsFading)
        { return; }

        // Pressing an empty slot only plays the neutral sound.
        if (m_currentColorTable[num] == -1)
        {
            // make invalid for now
            m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Neutral);
        }
        else
        {
            // make valid
            m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);

            // reset grid state
            m_gridButtons[m_currentColorTable[num]].SetSprite(m_sharedData.GetColorButtonSprite(false));

            // reset selected button state
            m_selectedButtons[num].SetSprite(m_sharedData.GetColorButtonSprite(true));
            m_selectedButtons[num].SetColor(new Color (1.0f, 1.0f, 1.0f, 1.0f ));

            // empty slot
            m_currentColorTable[num] = -1;

            // Only reached for a filled slot, so the count tracks filled slots and stays at or
            // above zero.
            m_numSelected --;

            m_backgroundScroller.UpdateColors(m_currentColorTable);
        }

        if (m_numSelected == Globals.NumGameColors)
        {
            m_saveButton.interactable = true;
        }
        else
        {
            m_saveButton.interactable = false;
        }
    }

    /// <summary>
    /// Replaces any selection with grid colors 0 to 5 in slots 0 to 5 and enables Save.
    /// </summary>
    public void DefaultPress()
    {
        if (m_menuSystem.IsFading)
        { return; }

        // reset remaining grid states
        for( int i = m_currentColorTable.Count; i < m_gridButtons.Count; i++ )
        {
            // Clears grid buttons 6 to 19, which also resets any earlier pick above 5, because the
            // next loop marks only 0 to 5 as chosen.
            m_gridButtons[i].SetSprite(m_sharedData.GetColorButtonSprite(false));
        }

        // set up default colors
        for ( int i = 0; i < m_currentColorTable.Count; i ++)
        {
            m_currentColorTable[i] = i;

            m_gridButtons[i].SetSprite(m_sharedData.GetColorButtonSprite(true));

            m_selectedButtons[i].SetColor(m_sharedData.GetRawColor(i));
            m_selectedButtons[i].SetSprite(m_sharedData.GetColorButtonSprite(false));
        }

        m_numSelected = m_currentColorTable.Count;
        m_saveButton.interactable = true;

        m_backgroundScroller.UpdateColors(m_currentColorTable);
    }

    public void SavePress()
    {
        if (m_menuSystem.IsFading)
        { return; }

        // check if any changes made
        bool anyChanges = false;

        // Sorting makes the comparison ignore slot order: {3,1,0,2,4,5} and {0,1,2,3,4,5} both
        // become {0,...,5} and count as no change. SetColorTable receives the sorted current
        // table. The loop indexes the stored copy by the current count, so that copy needs at
        // least six entries.
        m_currentColorTable.Sort();
        m_initialColorTable.Sort();

        for (int i = 0; i < m_currentColorTable.Count; i++ )
        {
            if (m_currentColorTable[i] != m_initialColorTable[i])
            {
                anyChanges = true;
            }
        }

        if (anyChanges)
        {
            m_sharedData.AchievesManager.IncrementStat(Globals.Stats.ChangeColorSetting);
        }

        // Saved even when unchanged; the stat is counted only when the sorted sets differ.
        m_sharedData.SetColorTable(m_currentColorTable);

        m_menuSystem.PopState();
    }

    /// <summary>
    /// Edits only touched m_currentColorTable and the preview, so undoing them needs nothing more
    /// than restoring the scroller to the stored table.
    /// </summary>
    public void BackPress()
    {
        if (m_menuSystem.IsFading)
        { return; }

        // revert to initial color table
        m_backgroundScroller.UpdateColors(m_sharedData.GetColorTableCopy());

        m_menuSystem.PopState();
    }
}
