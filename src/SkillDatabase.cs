/*
 * Keeps each skill's type, icon, cooldown and duration, one entry per SkillType except None, and
 * looks entries up by type. The list is built per component, so icons set on one database don't
 * reach another.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillDatabase : MonoBehaviour 
{
	[System.Serializable]
	public class SkillBase
	{
		/// <summary>
		/// The first member, None, is every item's default skill and means no skill.
		/// </summary>
		public enum SkillType { None, Melee, CriticalStrike, CheapShot, Sprint, DeadlyPoison, Teleport, Frostbolt, Icelance, Fireball, Fireblast, Thunderbolt, Frostnova, Firenova, Thundernova, Rend, Hamstring, Enrage, HolyLight, Cleanse, Battlecry, ThunderStrike, Bladestorm }

		public SkillType skillType;
		public Sprite icon;
		public float cooldownTime;
		public float durationTime;

		public SkillBase(SkillType _skillType, float _cooldownTime, float _durationTime)
		{
			skillType = _skillType;
			cooldownTime = _cooldownTime;
			durationTime = _durationTime;
		}
	}

	/// <summary>
	/// Listed in enum order with each type exactly once, so Find returns that type's only entry,
	/// for example Rend with cooldown 8 and duration 4.
	/// </summary>
	public List<SkillBase> skills = new List<SkillBase>
	{
		new SkillBase(SkillBase.SkillType.Melee, 1, 0),
		new SkillBase(SkillBase.SkillType.CriticalStrike, 6, 0),
		new SkillBase(SkillBase.SkillType.CheapShot, 10, 2),
		new SkillBase(SkillBase.SkillType.Sprint, 12, 4),
		new SkillBase(SkillBase.SkillType.DeadlyPoison, 10, 4),
		new SkillBase(SkillBase.SkillType.Teleport, 8, 0),
		new SkillBase(SkillBase.SkillType.Frostbolt, 2, 0),
		new SkillBase(SkillBase.SkillType.Icelance, 3, 0),
		new SkillBase(SkillBase.SkillType.Fireball, 2, 0),
		new SkillBase(SkillBase.SkillType.Fireblast, 6, 0),
		new SkillBase(SkillBase.SkillType.Thunderbolt, 4, 0),
		new SkillBase(SkillBase.SkillType.Frostnova, 12, 0),
		new SkillBase(SkillBase.SkillType.Firenova, 12, 0),
		new SkillBase(SkillBase.SkillType.Thundernova, 14, 0),
		new SkillBase(SkillBase.SkillType.Rend, 8, 4),
		new SkillBase(SkillBase.SkillType.Hamstring, 10, 3),
		new SkillBase(SkillBase.SkillType.Enrage, 20, 6),
		new SkillBase(SkillBase.SkillType.HolyLight, 12, 0),
		new SkillBase(SkillBase.SkillType.Cleanse, 15, 0),
		new SkillBase(SkillBase.SkillType.Battlecry, 18, 4),
		new SkillBase(SkillBase.SkillType.ThunderStrike, 12, 2),
		new SkillBase(SkillBase.SkillType.Bladestorm, 20, 0)
	};

	/// <summary>
	/// None returns null at once, and a type absent from the list also returns null, from Find.
	/// </summary>
	public SkillBase GetSkill(SkillBase.SkillType _type)
	{
		if(_type == SkillBase.SkillType.None)
		{
			return null;
		}

		return skills.Find(s => s.skillType == _type);
	}
}
