/*
 * Shows the local player's health, total stats, and each slot's item and skill icons, using the
 * slot type number as the array index.
 */
using UnityEngine;

public class EquipmentManager : MonoBehaviour 
{
	public PlayerManager myPlayer;
	public UILabel lbl_Health;
	public UISprite healthBar;

	// Strength, agility, stamina, intellect.
	public UILabel[] lbl_Stats;

	// One each for every ItemBase.ItemType, in its order.
	public UISprite[] itemIcons;
	public UISprite[] skill1Icons;
	public UISprite[] skill2Icons;

	public void SetTotalStats(int[] stats)
	{
		// stats needs at least as many entries as lbl_Stats.
		for(int i = 0; i < lbl_Stats.Length; i++)
		{
			lbl_Stats[i].text = stats[i].ToString();
		}
	}

	public void SetItem(PlayerSlotManager slot, SkillDatabase.SkillBase skill1, SkillDatabase.SkillBase skill2)
	{
		int type = (int) slot.slotType;
		itemIcons[type].spriteName = slot.currentItem.icon.name;

		// A null skill leaves that slot's previous skill icon unchanged.
		if(skill1 != null)
		{
			skill1Icons[type].spriteName = skill1.icon.name;
		}

		if(skill2 != null)
		{
			skill2Icons[type].spriteName = skill2.icon.name;
		}
	}
}
