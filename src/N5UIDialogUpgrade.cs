using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Knight upgrade dialog: shows the knight's level, power and skill now and after the next
/// upgrade with its gold cost. Confirm pays, raises the level, saves and sends
/// EVENT_UPGRADE_KNIGHT(id); close sends EVENT_UPGRADE_KNIGHT_CLOSE(id).
/// </summary>
public class N5UIDialogUpgrade : MonoBehaviour
{
	public Text textName;
	public Image imageIcon;
	public Image imageStar;
	public Text textLevel;
	public Text textPower;
	public Text textPowerNext;
	public Text textSkillDesc;
	public Text textSkillDescNext;
	public Text textCost;
	public Button buttonUpgrade;
	/// <summary>
	/// Shown instead of the next values once the knight is at its top level.
	/// </summary>
	public GameObject rootMaxLevel;

	int knightID;

	public void Initialize(int inKnightID)
	{
		knightID = inKnightID;
		N5SceneManager.Static.UnregisterClose(ON_CLICK_DIALOG_UPGRADE_CLOSE);
		N5SceneManager.Static.RegisterClose(ON_CLICK_DIALOG_UPGRADE_CLOSE);
		RefreshUI();
	}

	public void RefreshUI()
	{
		N5Data data = N5Data.Static;
		int level = N5Inven.Static.GetKnightLevel(knightID);
		bool canUpgrade = N5Inven.Static.CanUpgrade(knightID);

		string name = data.GetString(data.GetNameFromKnightTable(knightID));
		textName.text = name != null ? name : "";
		imageIcon.sprite = Resources.Load<Sprite>("Sprites/knight/" + data.GetIconFromKnightTable(knightID));
		Sprite star = Resources.Load<Sprite>("Sprites/star/star" + level);
		imageStar.enabled = star != null;
		imageStar.sprite = star;
		textLevel.text = "Lv " + (level + 1);
		textPower.text = data.GetPowerFromKnightTable(knightID, level).ToString("N0");
		textSkillDesc.text = data.GetSkillDesc(knightID, level);

		rootMaxLevel.SetActive(canUpgrade == false);
		buttonUpgrade.interactable = canUpgrade;
		if (canUpgrade)
		{
			textPowerNext.text = data.GetPowerFromKnightTable(knightID, level + 1).ToString("N0");
			textSkillDescNext.text = data.GetSkillDesc(knightID, level + 1);
			textCost.text = GetCost().ToString("N0");
		}
		else
		{
			textPowerNext.text = "";
			textSkillDescNext.text = "";
			textCost.text = "";
		}
	}

	int GetCost()
	{
		return N5Data.Static.GetUpgradeCost(N5Data.Static.GetUpgradeFromKnightTable(knightID), N5Inven.Static.GetKnightLevel(knightID));
	}

	public void ON_CLICK_DIALOG_UPGRADE_CONFIRM()
	{
		if (N5Inven.Static.CanUpgrade(knightID) == false)
			return;
		int cost = GetCost();
		if (cost < 0 || N5Inven.Static.haveGold < cost)
		{
			LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
			return;
		}
		N5Inven.Static.haveGold -= cost;
		// The level is raised before the event: the upgrade sequence reads it as the new level.
		N5Inven.Static.SetKnightLevel(knightID, N5Inven.Static.GetKnightLevel(knightID) + 1);
		N5Application.Static.SaveGameRecent();
		N5Application.Static.Save();
		LsEventListener.Broadcast("EVENT_REFRESH_UI");
		LsEventListener.Broadcast("EVENT_UPGRADE_KNIGHT", knightID);
		RefreshUI();
	}

	public void ON_CLICK_DIALOG_UPGRADE_CLOSE()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_DIALOG_UPGRADE_CLOSE);
		gameObject.SetActive(false);
		LsEventListener.Broadcast("EVENT_UPGRADE_KNIGHT_CLOSE", knightID);
	}
}
