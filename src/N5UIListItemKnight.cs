using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// One knight row of the knight-manage list. The game master fills the widgets while it builds
/// the list; the row keeps its own counts and effects and sends its button presses back with
/// its knight id.
/// </summary>
public class N5UIListItemKnight : ListItemBase
{
	public Coroutine coroutine2;

	public GameObject precachedData;
	public GameObject mainContent;
	public GameObject buyContent;
	public GameObject strongestContent;
	public GameObject upgradeContent;
	public GameObject skillContent;

	public UISprite bg_manage_unit_new;
	public UISprite bg_manage_unit_upgrade;
	public UISprite bg_manage_unit_strongest;
	public UISprite icon_manage_unit_upgrade_up_arrow;
	public UISprite icon_manage_unit_upgrade_10;
	public GameObject bg_manage_unit_special_flower;
	public GameObject bg_manage_unit_general_flower;
	public GameObject bg_manage_unit_strongest_flower;
	public GameObject bg_manage_unit_upgrade_flower;

	public UILabel lblManageUpgradePower;
	public UILabel textStrongestPower;
	public UILabel lblStrongestPower;
	public UILabel labelStrongestPower;
	public UILabel Strongest_Power;
	public UISprite portrait;
	public Image knightIcon;

	public Text lblManageUpgradeMaxLevel;
	public Text lblCount;
	public Text lblSkillWords;
	public Text lblPower;
	public Text lblOutline;
	public Text lblRateText;
	public Text lblBuyPrice;
	public Text lblPowerBuyText;
	public Text labelUpgradeCount;
	public Text labelUpgradePower;
	public Text textHave;
	public LScmDigitLabel lblUserKnightPower;
	public LScmDigitLabel lblRate;

	public GameObject icon_price_gold;
	public GameObject icon_price_gem;
	/// <summary>
	/// Buttons of the row; the sell button is locked while the panel holds at most one knight.
	/// </summary>
	public Button buttonBuy;
	public Button buttonDelete;

	/// <summary>
	/// Icon sprite name of the knight, kept for the special-knight pocket.
	/// </summary>
	public string icon_special_knight_pocket_1;
	public string tablename;
	public int unitID;

	int countHave;
	int countReserve;
	int countHavePrev = -1;

	/// <summary>
	/// Started by the list build: one frame later the count shows what the inventory holds.
	/// </summary>
	public IEnumerator DoDelayedGUI()
	{
		yield return null;
		if (this == null || N5Inven.Static == null)
			yield break;
		int have = 0;
		int reserve = 0;
		foreach (N5Inven.Unit unit in N5Inven.Static.GetUnitList())
		{
			if (unit.tableID == knightID)
				have++;
		}
		foreach (N5Inven.Unit unit in N5Inven.Static.GetUnitListReserve())
		{
			if (unit.tableID == knightID)
				reserve++;
		}
		SetHave(have, reserve);
	}

	/// <summary>
	/// Clears a buy state left from an earlier use of this pooled row: the buy button is usable.
	/// </summary>
	public void DISABLED_ON_BUY()
	{
		if (buttonBuy)
			buttonBuy.interactable = true;
	}

	public void SetHave(int inHave, int inReserve, bool isLastOne = false)
	{
		countHave = inHave;
		countReserve = inReserve;
		if (textHave)
			textHave.text = inReserve > 0 ? inHave + "(+" + inReserve + ")" : inHave.ToString();
		if (buttonDelete)
			buttonDelete.interactable = (inHave + inReserve) > 0 && isLastOne == false;
	}

	public void EffectKnightIconScale()
	{
		if (knightIcon)
			N5GameMaster.PlayEffectTextScaleByNGUITween(Vector3.one, knightIcon.gameObject, 1.35f);
	}

	public void SetIncreaseKnightPrev()
	{
		countHavePrev = countHave + countReserve;
	}

	/// <summary>
	/// Pops the icon and the count after a draw; a count that grew since SetIncreaseKnightPrev
	/// also pops bigger.
	/// </summary>
	public void EffectIncreaseKnight()
	{
		bool increased = countHavePrev >= 0 && countHave + countReserve > countHavePrev;
		EffectKnightIconScale();
		if (textHave)
			N5GameMaster.PlayEffectTextScaleByNGUITween(Vector3.one, textHave, increased ? 1.75f : 1.35f);
		countHavePrev = -1;
	}

	public void DropKeepCache()
	{
		coroutine2 = null;
		countHavePrev = -1;
		countHave = 0;
		countReserve = 0;
		tablename = null;
		unitID = 0;
		icon_special_knight_pocket_1 = null;
	}

	public void ON_CLICK_ITEM_BUY()
	{
		N5GameMaster master = Master();
		if (master)
			master.ON_CLICK_KNIGHT_BUY(knightID);
	}

	public void ON_CLICK_ITEM_UPGRADE()
	{
		N5GameMaster master = Master();
		if (master)
			master.ON_CLICK_KNIGHT_UPGRADE(knightID);
	}

	public void ON_CLICK_ITEM_DELETE()
	{
		N5GameMaster master = Master();
		if (master)
			master.ON_CLICK_KNIGHT_DELETE(knightID);
	}

	public void ON_CLICK_ITEM_DETAIL()
	{
		N5GameMaster master = Master();
		if (master)
			master.ON_CLICK_KNIGHT_SPECIAL_DETAIL(knightID);
	}

	N5GameMaster Master()
	{
		return parent ? parent.GetComponent<N5GameMaster>() : null;
	}
}
