/*
 * Holds two compared items and the widgets showing each one's icon, four stats and two skill
 * icons. MapScene fills every icon_ and lbl_ field by prefix.
 */
using UnityEngine;

public class CompareItems : MonoBehaviour 
{
	public ItemBase itemBase;
	public ItemBase comparedItem;
	public UIAtlas skillAtlas;

	public UISprite icon_my_item;
	public UISprite icon_found_item;

	public UILabel lbl_found_str;
	public UILabel lbl_found_agi;
	public UILabel lbl_found_sta;
	public UILabel lbl_found_int;

	public UILabel lbl_my_str;
	public UILabel lbl_my_agi;
	public UILabel lbl_my_sta;
	public UILabel lbl_my_int;

	public UISprite icon_found_skill1;
	public UISprite icon_found_skill2;
	public UISprite icon_my_skill1;
	public UISprite icon_my_skill2;
}
