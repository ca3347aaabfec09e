/*
 * An Image that shows the controller glyph looked up for actionID, refreshing on Start and on each
 * enable. An empty ID or a failed lookup keeps the current sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class UIGameActionIcon : Image
{
	public string actionID;

	bool started = false;

	protected override void Start()
	{
		base.Start();
		this.UpdateImage();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		this.UpdateImage();
	}

	public void UpdateImage()
	{
		if (!string.IsNullOrEmpty(this.actionID))
		{
			Sprite icon = ControllerGlyphMap.GetInputActionSprite(this.actionID, 0);
			if (icon != null)
			{
				this.sprite = icon;
			}
		}
	}
}
