/*
 * A popup that edits ConfigMenu's sound and notification lists in place. Each toggle and scroll
 * bar is named with the integer type of the ConfigData it mirrors. Show copies list values into
 * those controls. Slider moves write the volume and fire onVolumeChange at once, while sound
 * toggle changes write the flag and run onChange. OnPressClose copies every toggle back into both
 * lists before closing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConfigPopup : UIPopup
{
	public delegate void VolumeChangeCallback( ConfigMenu.ConfigData d );

	[SerializeField] UILabel		noticeLabel		= null;
	[SerializeField] UILabel		battleEffectLabel		= null;
	[SerializeField] List<UIToggle>	soundToggles	= new List<UIToggle>();
	[SerializeField] List<UIToggle>	notifyToggles	= new List<UIToggle>();
	[SerializeField] List<UIScrollBar>	volumeBar	= new List<UIScrollBar>();
	[SerializeField] List<EventDelegate> onChange	= new List<EventDelegate>();

	public VolumeChangeCallback		onVolumeChange = null;

	List< ConfigMenu.ConfigData > sound = null;
	List< ConfigMenu.ConfigData > notify = null;
	bool enableSound = false;

	/// <summary>
	/// Marking this obsolete with error set turns any call to the list-less Show into a compile
	/// error, so the ref overload must be used.
	/// </summary>
	[Obsolete( "cannot use this function.", true )]
	public override void Show(Callback callback )
	{
		// 使用不可
	}

	public virtual void Show( ref List< ConfigMenu.ConfigData > sound, ref List< ConfigMenu.ConfigData > notify, Callback callback )
	{
		// If either list is null, the callback receives null and the popup never opens.
		if( sound == null ||
		   notify == null )
		{
			if( callback != null )
			{
				callback(null);
			}

			return;
		}

		this.sound = sound;
		this.notify = notify;

		// Records the master sound flag at open time. It stays true if the list has no ENABLE
		// entry.
		enableSound = true;

		foreach( ConfigMenu.ConfigData d in sound )
		{
			if( d.type == (int)ConfigMenu.SOUNDTYPE.ENABLE )
			{
				enableSound = d.flg;
				break;
			}
		}

		foreach( UIToggle toggle in soundToggles )
		{
			// Control names must parse as integers; a non-numeric name throws FormatException.
			int type = int.Parse( toggle.name );

			foreach( ConfigMenu.ConfigData d in sound )
			{
				if( d.type == type )
				{
					toggle.value = d.flg;
					break;
				}
			}
		}

		foreach( UIScrollBar bar in volumeBar )
		{
			int type = int.Parse( bar.name );

			foreach( ConfigMenu.ConfigData d in sound )
			{
				if( d.type == type )
				{
					bar.value = Mathf.Clamp01( d.volume );
					break;
				}
			}
		}

		foreach( UIToggle toggle in notifyToggles )
		{
			int type = int.Parse( toggle.name );
			
			foreach( ConfigMenu.ConfigData d in notify )
			{
				if( d.type == type )
				{
					toggle.value = d.flg;
					break;
				}
			}
		}

		battleEffectLabel.gameObject.SetActive( !ConfigMenu.hideEffectSwitch );

		base.Show( callback );
	}

	public void OnVolumeChange( UIScrollBar bar )
	{
		int type = int.Parse( bar.name );

		foreach( ConfigMenu.ConfigData d in sound )
		{
			if( d.type == type )
			{
				d.volume = bar.value;

				if( onVolumeChange != null )
				{
					onVolumeChange( d );
				}

				break;
			}
		}
	}

	public void OnValueChange( UIToggle toggle )
	{
		bool changed = false;
		int type = int.Parse( toggle.name );
		
		foreach( ConfigMenu.ConfigData d in sound )
		{
			if( d.type == type )
			{
				if( d.flg != toggle.value )
				{
					d.flg = toggle.value;
					changed = true;

					if( d.type == (int)ConfigMenu.SOUNDTYPE.ENABLE )
					{
						// The notice shows while the master flag differs from its value at open.
						// For example, turning an enabled master off shows it, and turning it back
						// on hides it.
						noticeLabel.gameObject.SetActive( enableSound != d.flg );
					}
				}

				break;
			}
		}

		if( changed == true )
		{
			// onChange runs only when a stored flag actually changed.
			EventDelegate.Execute( onChange );
		}
	}

	public void OnPressClose()
	{
		foreach( UIToggle toggle in soundToggles )
		{
			int type = int.Parse( toggle.name );

			foreach( ConfigMenu.ConfigData d in sound )
			{
				if( d.type == type )
				{
					d.flg = toggle.value;
					break;
				}
			}
		}

		// Notification flags are written only here, because OnValueChange searches only the sound
		// list.
		foreach( UIToggle toggle in notifyToggles )
		{
			int type = int.Parse( toggle.name );

			foreach( ConfigMenu.ConfigData d in notify )
			{
				if( d.type == type )
				{
					d.flg = toggle.value;
					break;
				}
			}
		}

		Close( null );
	}
}
