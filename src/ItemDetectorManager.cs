using UnityEngine;

public class ItemDetectorManager : MonoBehaviour 
{
	public PlayerManager pm;

	// Shows the buttons of the weapon's two skills, each named after its skill, and hides the rest.
	public void SetSkill(ItemBase weapon)
	{
		SkillDatabase sd = pm.GetComponent<SkillDatabase>();
		Transform buttons = pm.skillButtons.transform;

		for(int i = 0; i < buttons.childCount; i++)
		{
			Transform button = buttons.GetChild(i);
			SkillDatabase.SkillBase skill = null;

			if(button.name == weapon.skill_1.ToString())
			{
				skill = sd.GetSkill(weapon.skill_1);
			}
			else if(button.name == weapon.skill_2.ToString())
			{
				skill = sd.GetSkill(weapon.skill_2);
			}

			button.gameObject.SetActive(skill != null);

			if(skill != null)
			{
				button.GetComponent<Skill>().SkillSetup(skill);
			}
		}
	}
}
