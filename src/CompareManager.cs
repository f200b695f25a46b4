/*
 * Keeps a list of item comparisons, each pairing a found item with an equipped one, and shows each
 * pair as a row in an NGUI grid. AddCompare stores the pair and builds its row, and RemoveCompare
 * drops the pair and finds its row by the pair's id, which is also the row's GameObject name. The
 * canCompare flag, set by act_Compare and act_DontCompare, decides whether the compare screen is
 * shown, and the screen closes once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompareManager : MonoBehaviour {
	public UIGrid grid;
	public GameObject compareUI;
	public GameObject scroll;
	public SkillDatabase sd;
	public List<CompareList> availableCompares;
	public GameObject btn_compare;
	public GameObject btn_dontCompare;
	public GameObject compareScreen;
	/// <summary>
	/// When false, AddCompare still stores the pair and builds its row but keeps the screen hidden.
	/// </summary>
	public bool canCompare = true;
	[System.Serializable]public class CompareList
	{
		public ItemBase founded, equiped;
		public int id;
	}
	void Start(){
		// Replaces the serialized list with an empty one, so entries set in the inspector are
		// dropped at startup.
		availableCompares = new List<CompareList>();
	}
	public void act_Compare(){
		btn_compare.SetActive (false);
		btn_dontCompare.SetActive (true);
		canCompare = true;
		// With no stored comparisons only the buttons swap and the screen stays closed.
		if (availableCompares.Count > 0) {
			compareScreen.SetActive (true);
		} 
	}
	public void act_DontCompare(){
		compareScreen.SetActive (false);
		btn_dontCompare.SetActive (false);
		btn_compare.SetActive (true);
		canCompare = false;
	}
	public void AddCompare(ItemBase _founded, ItemBase _equiped){
		if (canCompare) {
			compareScreen.SetActive (true);
		} else {
			compareScreen.SetActive (false);
		}
		SpringPanel.Begin (scroll, new Vector3 (0, -70, 0), 10);
		CompareList _compare = new CompareList ();
		// The id becomes the row's name, which RemoveCompare looks up with Find; with int
		// arguments Random.Range excludes the upper bound, so ids run from 0 to 9999998.
		_compare.id = Random.Range (0, 9999999);
		_compare.founded = _founded;
		_compare.equiped = _equiped;
		availableCompares.Add(_compare);

		GameObject _go = NGUITools.AddChild (grid.gameObject, compareUI);
		CompareItems _ci = _go.GetComponent<CompareItems> ();
		_go.name = _compare.id.ToString();
		_ci.itemBase = _founded;
		_ci.comparedItem = _equiped;

		_ci.icon_my_item.atlas = _ci.skillAtlas;
		_ci.icon_found_item.atlas = _ci.skillAtlas;
		_ci.icon_found_item.spriteName = _founded.icon.name;
		_ci.icon_my_item.spriteName = _equiped.icon.name;

		_ci.lbl_found_str.text = _founded.strength.ToString ();
		_ci.lbl_found_agi.text = _founded.agility.ToString ();
		_ci.lbl_found_sta.text = _founded.stamina.ToString ();
		_ci.lbl_found_int.text = _founded.intellect.ToString ();

		_ci.lbl_my_str.text = _equiped.strength.ToString ();
		_ci.lbl_my_agi.text = _equiped.agility.ToString ();
		_ci.lbl_my_sta.text = _equiped.stamina.ToString ();
		_ci.lbl_my_int.text = _equiped.intellect.ToString ();

		// Higher found stats turn green and lower ones red, so found strength 12 against equipped
		// 9 shows green; equal values keep the prefab's label colour.
		if (_founded.strength > _equiped.strength) {_ci.lbl_found_str.color=Color.green;}
		if (_founded.agility > _equiped.agility) {_ci.lbl_found_agi.color=Color.green;}
		if (_founded.stamina > _equiped.stamina) {_ci.lbl_found_sta.color=Color.green;}
		if (_founded.intellect > _equiped.intellect) {_ci.lbl_found_int.color=Color.green;}

		if (_founded.strength < _equiped.strength) {_ci.lbl_found_str.color=Color.red;}
		if (_founded.agility < _equiped.agility) {_ci.lbl_found_agi.color=Color.red;}
		if (_founded.stamina < _equiped.stamina) {_ci.lbl_found_sta.color=Color.red;}
		if (_founded.intellect < _equiped.intellect) {_ci.lbl_found_int.color=Color.red;}

		_ci.icon_found_skill1.atlas = _ci.skillAtlas;
		_ci.icon_found_skill2.atlas = _ci.skillAtlas;
		_ci.icon_my_skill1.atlas = _ci.skillAtlas;
		_ci.icon_my_skill2.atlas = _ci.skillAtlas;

		// Slots set to None leave the icon's sprite name as the prefab had it.
		if (_founded.skill_1 != SkillDatabase.SkillBase.SkillType.None) {_ci.icon_found_skill1.spriteName = sd.GetSkill(_founded.skill_1).icon.name;}
		if (_founded.skill_2 != SkillDatabase.SkillBase.SkillType.None) {_ci.icon_found_skill2.spriteName = sd.GetSkill(_founded.skill_2).icon.name;}

		if (_equiped.skill_1 != SkillDatabase.SkillBase.SkillType.None) {_ci.icon_my_skill1.spriteName = sd.GetSkill(_equiped.skill_1).icon.name;}
		if (_equiped.skill_2 != SkillDatabase.SkillBase.SkillType.None) {_ci.icon_my_skill2.spriteName = sd.GetSkill(_equiped.skill_2).icon.name;}
				
		grid.Reposition ();
	}
	public void RemoveCompare(CompareList _remove){
		availableCompares.Remove (_remove);
		Transform _destroyedItem = this.grid.transform.Find(_remove.id.ToString());
		
		NGUITools.Destroy (_destroyedItem);
		grid.Reposition ();
		// After the last removal the screen closes, and act_Compare won't reopen it until another
		// pair is added.
		if (availableCompares.Count <= 0) {
			compareScreen.SetActive(false);
		}
	}
}
