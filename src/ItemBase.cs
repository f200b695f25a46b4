/*
 * An equippable item with four stat bonuses, an icon and two skills, where None means no skill.
 * The ItemType order sets the slot icon indexes.
 */
using UnityEngine;

public class ItemBase : MonoBehaviour 
{
	public enum ItemType { Chest, Arm, Belt, Accessor, Cloak, Helmet, Leg, Shoulder, OffHandWeapon, MainHandWeapon, Hair, Eye }

	public int strength;
	public int agility;
	public int stamina;
	public int intellect;

	public Sprite icon;

	public SkillDatabase.SkillBase.SkillType skill_1;
	public SkillDatabase.SkillBase.SkillType skill_2;
}
