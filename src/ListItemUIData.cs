using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The widgets of one manage-panel list item, beside its ListItemBase. occupied marks the item as
/// used by the current list build (see N5PoolManager).
/// </summary>
public class ListItemUIData : MonoBehaviour
{
	public bool occupied;

	// 기사 항목
	public Text textUpgradePower;
	public UISprite imageSkillIcon;
	public Text textSkillDesc;
	public Text textMaxLevel;
	public UISprite imageIcon2;
	public Text textSkillDesc2;
	public Text textBuyPrice;
	public Text lblManageStrongestPower;
	/// <summary>
	/// Skill rows: one more than the number of skills a knight can have.
	/// </summary>
	public Transform[] arraySelectedPuch;
	public UISprite[] arraySelectedBg;
	public UISprite[] arraySelectedIcon;
	public Text[] arraySelectedText;
	public UISprite[] bg_skill_content_background_new;
	public UISprite bg_manage_unit_strongest;
	public UISprite bg_manage_unit_upgrade;
	public UISprite bg_manage_unit_new;
	public GameObject bg_manage_unit_special_flower;

	// 대포알 항목
	public GameObject normalContent;
	public GameObject arrangedContent;
	public Text arrangedTime;
	public Text arrangedPower;
	public LScmDigitLabel textPower;
	public LScmDigitLabel spritePower;
	public UISprite textBg;

	public void OccupyElement()
	{
		occupied = true;
	}
}
