/*
 * Calls ShowDefTooltip while hovered and HideDefTooltip when the hover ends.
 */
using UnityEngine;

public class DefTooltipBtn : MonoBehaviour
{
	public PlayerStatusWindow gui;
	
	private void OnHover(bool hover)
	{
		if(hover)
		{
			gui.ShowDefTooltip();
		}else
		{
			gui.HideDefTooltip();
		}
	}
}
