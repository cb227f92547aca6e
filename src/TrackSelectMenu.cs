/*
 * Lets the player enable or disable each of four music tracks, writing every change straight into
 * SharedData.EnabledMusicTracks. ShowMenu copies the stored flags into the toggles and takes a
 * snapshot of them. Each toggle handler keeps at least one track enabled. BackPress switches away
 * from a disabled current track, then saves and counts a stat only when the flags differ from the
 * snapshot.
 */
using UnityEngine;
using UnityEngine.UI;


public class TrackSelectMenu : BaseMenu
{
	public Toggle m_track1Toggle;
	public Toggle m_track2Toggle;
	public Toggle m_track3Toggle;
	public Toggle m_track4Toggle;

	/// <summary>
	/// Flags as they were when the menu opened, compared in BackPress.
	/// </summary>
	private bool[] m_tracksInitialState = new bool[4];

	private bool m_playSound;

	#region Public Functions
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		
		// Sound is muted while the toggles are set from stored values, since setting isOn raises
		// the change event.
		m_playSound = false;
		m_track1Toggle.isOn = m_sharedData.EnabledMusicTracks[0];
		m_track2Toggle.isOn = m_sharedData.EnabledMusicTracks[1];
		m_track3Toggle.isOn = m_sharedData.EnabledMusicTracks[2];
		m_track4Toggle.isOn = m_sharedData.EnabledMusicTracks[3];
		m_playSound = true;
		
		for (int i = 0; i < 4; ++i)
		{
			m_tracksInitialState[i] = m_sharedData.EnabledMusicTracks[i];
		}
	}
	
	protected override void ExternalBackPress()
	{
		if (m_menuSystem.CurrentMenuState == Globals.MenuStates.TrackSelectMenu
			&& !m_menuSystem.IsFading)
		{
			base.ExternalBackPress();
			
			BackPress();
		}
	}
	
	public void BackPress()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}
		
		// handle tracks
		// what if the currently playing track was disabled?
		if (!m_sharedData.EnabledMusicTracks[m_sharedData.AudioObject.CurrentTrackIndex])
		{
			m_sharedData.AudioObject.NextTrack();
		}
		
		// what if the music was changed?
		bool changed = false;
		for (int i = 0; i < 4; ++i)
		{
			// Comparing with the snapshot means turning a track off and on again counts as no
			// change, so nothing is saved.
			if (m_tracksInitialState[i] != m_sharedData.EnabledMusicTracks[i])
			{
				changed = true;
			}
		}
		if (changed)
		{
			m_sharedData.Save();
			m_sharedData.AchievesManager.IncrementStat(Globals.Stats.ChangeTrackSetting);
		}
		
		m_menuSystem.PopState();
	}
	
	public void URLPress()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}
		
		Application.OpenURL("http://music-studio.example");
	}
	
	public void OnTrack1Changed()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}
		
		m_sharedData.EnabledMusicTracks[0] = m_track1Toggle.isOn;
		
		// At least one track must stay on: if only track 1 was on and is unticked, all four flags
		// are false, so the toggle and flag are restored and the neutral sound plays.
		if (AllTracksOff())
		{
			m_playSound = false;
			m_track1Toggle.isOn = true;
			m_playSound = true;
			m_sharedData.EnabledMusicTracks[0] = true;

			this.PlayErrorSound();
		}
		else
		{
			this.PlayClickSound();
		}
	}
	
	public void OnTrack2Changed()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}

		m_sharedData.EnabledMusicTracks[1] = m_track2Toggle.isOn;
		
		if (AllTracksOff())
		{
			m_playSound = false;
			m_track2Toggle.isOn = true;
			m_playSound = true;
			m_sharedData.EnabledMusicTracks[1] = true;

			this.PlayErrorSound();
		}
		else
		{
			this.PlayClickSound();
		}
	}
	
	public void OnTrack3Changed()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}

		m_sharedData.EnabledMusicTracks[2] = m_track3Toggle.isOn;
		
		if (AllTracksOff())
		{
			m_playSound = false;
			m_track3Toggle.isOn = true;
			m_playSound = true;
			m_sharedData.EnabledMusicTracks[2] = true;

			this.PlayErrorSound();
		}
		else
		{
			this.PlayClickSound();
		}
	}
	
	public void OnTrack4Changed()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}
		
		m_sharedData.EnabledMusicTracks[3] = m_track4Toggle.isOn;
		
		if (AllTracksOff())
		{
			m_playSound = false;
			m_track4Toggle.isOn = true;
			m_playSound = true;
			m_sharedData.EnabledMusicTracks[3] = true;

			this.PlayErrorSound();
		}
		else
		{
			this.PlayClickSound();
		}
	}

	#endregion
	
	#region Private Functions
	
	private void PlayClickSound()
	{
		if (m_playSound)
		{
			m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);
		}
	}

	private void PlayErrorSound()
	{
		if (m_playSound)
		{
			m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Neutral);
		}
	}
	
	/// <summary>
	/// True only when all four flags are false.
	/// </summary>
	private bool AllTracksOff()
	{
		for (int i = 0; i < 4; ++i)
		{
			if (m_sharedData.EnabledMusicTracks[i])
			{
				return false;
			}
		}
		return true;
	}
	#endregion
}
