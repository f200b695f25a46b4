/*
 * Holds the item worn in one equipment slot and keeps the player's stats in step whenever that
 * item changes.
 */
using UnityEngine;

public class PlayerSlotManager : MonoBehaviour 
{
	public ItemBase.ItemType slotType;
	public int strength;
	public int agility;
	public int stamina;
	public int intellect;

	public SkillDatabase.SkillBase.SkillType skill_1;
	public SkillDatabase.SkillBase.SkillType skill_2;

	public ItemBase currentItem;

	public void  SetItem(int _index, PlayerStats ps)
	{
		// The previous item's stats are removed before the new item's are added, so repeated
		// equips never stack bonuses.
		if(currentItem)
		{
			ps.RemoveStats(currentItem.strength, currentItem.agility, currentItem.stamina, currentItem.intellect);
			currentItem = null;
		}

		currentItem = transform.GetChild(_index).gameObject.GetComponent<ItemBase>();
		ps.AddStats(currentItem.strength, currentItem.agility, currentItem.stamina, currentItem.intellect);
	}
}
