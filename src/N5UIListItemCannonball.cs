using UnityEngine;

/// <summary>
/// One cannonball row of the cannon tab (itemId is the cannon slot). Its buttons buy another
/// ball for the cannon or upgrade the cannon's weakest ball, paying gold, then save and tell the
/// game master to refresh the power section.
/// </summary>
public class N5UIListItemCannonball : ListItemBase
{
	public void ON_CLICK_CANNONBALL_BUY()
	{
		N5Inven.Cannon cannon = N5Inven.Static.GetCannonFromSlot(itemId);
		if (cannon == null)
			return;
		int count = cannon.GetBallList().Count;
		if (count >= N5Config.Static.cannonCannonballHaveMax)
			return;
		if (Pay(N5Config.Static.cannonCannonballBuyPrice))
		{
			N5Inven.Static.AddCannonball(itemId);
			Done();
		}
	}

	public void ON_CLICK_CANNONBALL_UPGRADE()
	{
		N5Inven.Cannon cannon = N5Inven.Static.GetCannonFromSlot(itemId);
		if (cannon == null)
			return;
		N5Inven.CannonBall target = null;
		foreach (N5Inven.CannonBall ball in cannon.GetBallList())
		{
			if (ball.level < N5Config.Static.GetCannonballMaxUpgrade() && (target == null || ball.level < target.level))
				target = ball;
		}
		if (target == null)
			return;
		if (Pay(N5Config.Static.arrayCannonBallUpgradeCost[target.level]))
		{
			target.level++;
			Done();
		}
	}

	/// <summary>
	/// Without enough gold the gold store opens and nothing is paid.
	/// </summary>
	bool Pay(int inPrice)
	{
		if (N5Inven.Static.haveGold < inPrice)
		{
			LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
			return false;
		}
		N5Inven.Static.haveGold -= inPrice;
		return true;
	}

	void Done()
	{
		N5Application.Static.SaveGameRecent();
		N5Application.Static.Save();
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
		LsEventListener.Broadcast("EVENT_REFRESH_UI");
		LsEventListener.Broadcast("EVENT_UI_KNIGHT_MANAGE_POWER", itemId);
	}
}
