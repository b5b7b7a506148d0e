/*
 * Holds the player's progress values and the knight and cannon collections, exposed through the
 * static Static instance set in Awake. Knights are Unit objects split between an active list,
 * capped by a maximum that depends on the princess level, and a reserve list. A separate id list
 * records every knight id ever added, and a dictionary keeps one upgrade level per table id,
 * shared by all copies. The nested types read levels, prices and damage through N5Inven.Static,
 * N5Data.Static and N5Config.Static, so they only give meaningful results once those instances
 * exist. Cannons are found by slot number, and a cannon's level is its ball count.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5Inven : MonoBehaviour
{
    /// <summary>
    /// A knight copy identified only by its table id. Its level and power come from the shared
    /// level dictionary, so two copies of one id always report the same values.
    /// </summary>
    public class Unit
    {
        private PelvovelGuard.CSecureVar<int> secureTableID = new PelvovelGuard.CSecureVar<int>();
        public int tableID
        {
            get{ return this.secureTableID.Get(); }
            set{ this.secureTableID.Set(value); }
        }

        public Unit( int inTableId )
        {
            this.tableID = inTableId;
           
        }

        /// <summary>
        /// Displayed level: the upgrade level + 1 (1 for a knight never upgraded), 0 for a knight
        /// the player has none of (the knight panel's buy row).
        /// </summary>
        public int level
        {
            get { return N5Inven.Static.GetKnightCount(this.tableID) > 0 ? N5Inven.Static.GetKnightLevel(this.tableID) + 1 : 0; }
        }

        /// <summary>
        /// The upgrade level (0 = base), as used by the power and skill tables.
        /// </summary>
        public int GetLevel()
        {
            return N5Inven.Static.GetKnightLevel(this.tableID);
        }

        public int knightPower
        {
            get { return N5Data.Static.GetPowerFromKnightTable(this.tableID, this.GetLevel()); }
        }

        /// <summary>
        /// The first skill value at the knight's upgrade level.
        /// </summary>
        public int GetSkillValue()
        {
            return N5Data.Static.GetSkillValue1(this.tableID, this.GetLevel());
        }
    }

    /// <summary>
    /// A cannon at a numbered slot holding a list of balls. GetBallList returns the live list, so
    /// adding to it raises the cannon's level.
    /// </summary>
    public class Cannon
    {
        private PelvovelGuard.CSecureVar<int> secureSlot = new PelvovelGuard.CSecureVar<int>();
        public int cannonSlot
        {
            get { return this.secureSlot.Get(); }
            set { this.secureSlot.Set(value); }
        }

        private List<CannonBall> listCannonBall = new List<CannonBall>();

        public Cannon(int inSlot)
        {
            this.cannonSlot = inSlot;

        }

        public List<CannonBall> GetBallList()
        {
            return this.listCannonBall;
        }

        /// <summary>
        /// One entry per ball place (cannonCannonballHaveMax): the cannon's balls, then empty
        /// level-0 places.
        /// </summary>
        public List<CannonBall> knights
        {
            get
            {
                // Padding objects are created new on each call and never added to the cannon. If
                // the cannon already holds the maximum or more, all its balls are returned
                // unpadded.
                List<CannonBall> result = new List<CannonBall>(this.listCannonBall);
                while (result.Count < N5Config.Static.cannonCannonballHaveMax)
                {
                    result.Add(new CannonBall(0));
                }
                return result;
            }
        }

        /// <summary>
        /// Whether a knight is arranged at ball place inIndex for a limited time. Balls here
        /// are permanent, so no place is ever arranged.
        /// </summary>
        public bool IsArranged(int inIndex)
        {
            return false;
        }

        /// <summary>
        /// Damage of the ball at place inIndex, 0 for an empty place.
        /// </summary>
        public int GetCombatPower(int inIndex)
        {
            // Indexes past the real balls, such as the padded places from knights, report 0.
            if (inIndex < 0 || inIndex >= this.listCannonBall.Count)
            {
                return 0;
            }
            return this.listCannonBall[inIndex].power;
        }
    }
	
    public class CannonBall
    {
        private PelvovelGuard.CSecureVar<int> secureLevelBall = new PelvovelGuard.CSecureVar<int>();
        public int level
        {
            get { return this.secureLevelBall.Get(); }
            set { this.secureLevelBall.Set(value); }
        }
        public CannonBall(int inLevel)
        {
            this.level = inLevel;

        }

        public int power
        {
            get
            {
                int[] damage = N5Config.Static.arrayCannonBallDamageFromLevel;
                // The level is clamped into the damage table. With five entries, level 7 reads the
                // last entry and a negative level reads the first.
                return damage[Mathf.Clamp(this.level, 0, damage.Length - 1)];
            }
        }

        /// <summary>
        /// Seconds left of a timed arrangement; balls are permanent, so always 0.
        /// </summary>
        public float remainTime
        {
            get { return 0f; }
        }

    }



    /// <summary>
    /// Starts at 1. It selects the active knight cap, the level-based spell costs, whether a knight
    /// is priced in gold or gems, and which knights are displayed.
    /// </summary>
    private PelvovelGuard.CSecureVar<int> securePrincessLevel = new PelvovelGuard.CSecureVar<int>( 1 );
    public int princessLevel
    {
        get{ return this.securePrincessLevel.Get(); }
        set{ this.securePrincessLevel.Set(value); }
    }

    private PelvovelGuard.CSecureVar<long> securePrincessExp = new PelvovelGuard.CSecureVar<long>( 0 );
    public long princessExp
    {
        get{ return this.securePrincessExp.Get(); }
        set{ this.securePrincessExp.Set(value); }
    }
    private PelvovelGuard.CSecureVar<long> secureGold = new PelvovelGuard.CSecureVar<long>(0);
    public long haveGold
    {
        get { return this.secureGold.Get(); }
        set { this.secureGold.Set(value); }
    }

    private PelvovelGuard.CSecureVar<int> secureGem = new PelvovelGuard.CSecureVar<int>(0);
    public int haveGem
    {
        get { return this.secureGem.Get(); }
        set { this.secureGem.Set(value); }
    }

    private PelvovelGuard.CSecureVar<int> secureWaveRecent = new PelvovelGuard.CSecureVar<int>(1);
    public int waveRecent
    {
        get { return this.secureWaveRecent.Get(); }
        set { this.secureWaveRecent.Set(value); }
    }

    public int haveUnitDefault = 1;



    public long goldDefault = 0;
    public int gemDefault = 0;

    /// <summary>
    /// Deployed knights. Their count is held to GetMaxKnightLevelTable for the princess level when
    /// units are added through AddUnitInGame or refilled by RecalculateKnightInven.
    /// </summary>
    private List<Unit> listUnit = new List<Unit>();
    /// <summary>
    /// Knights beyond the cap wait here until RecalculateKnightInven promotes them when room
    /// appears.
    /// </summary>
    private List<Unit> listUnitReserve = new List<Unit>();
    /// <summary>
    /// Every table id added through the Add methods, each recorded at most once.
    /// </summary>
    private List<int> listUnitIdHad = new List<int>();
    /// <summary>
    /// Table ids that GetAttackPower skips.
    /// </summary>
    private List<int> listUnitExclude = new List<int>();
    /// <summary>
    /// Upgrade level per table id; a missing key reads as 0.
    /// </summary>
    private Dictionary<int, int> dicUnitLevel = new Dictionary<int, int>();
    private List<Cannon> listCannon = new List<Cannon>();

    /// <summary>
    /// Set by Awake. The nested types and several methods read through it rather than through this.
    /// </summary>
    public static N5Inven Static = null;
    public void Reset()
    {
    }

    public bool CanBuy(int kinghtId)
    {
        // At or above the required level the gold price is checked; below it, the gem price is
        // checked instead.
        bool canBuyLevel = N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(kinghtId);
        if (canBuyLevel)
        {
            return this.haveGold >= N5Data.Static.GetPriceGoldFromKnightTable(kinghtId);
        }
        else
        {
            return this.haveGem >= N5Data.Static.GetPriceGemFromKnightTable(kinghtId);
        }
    }

    public void AddUnitDefault()
    { 
        // Replaces the whole active list with a single default knight and leaves the reserve list
        // untouched.
        this.listUnit.Clear();
        this.listUnit.Add(new Unit(N5Config.Static.defaultKnightId));

        if (!this.listUnitIdHad.Contains(N5Config.Static.defaultKnightId))
        {
            this.listUnitIdHad.Add(N5Config.Static.defaultKnightId);
        }
    }
	

    public void AddUnitInGame(int tableId)
    {
        // Special knights are not counted, so they never use up the cap. With a cap of 3 and three
        // normal knights active, a new knight goes to reserve even if special knights are also
        // active.
        int activeKnightCount = this.GetHaveKnightActive();
        int maxKnightCount = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        if (activeKnightCount < maxKnightCount)
        {
            this.listUnit.Add(new Unit(tableId));
        }
        else
        {
            this.listUnitReserve.Add(new Unit(tableId));
        }

        if (!this.listUnitIdHad.Contains(tableId))
        {
            this.listUnitIdHad.Add(tableId);
        }
    }

    public void AddUnitDirect(int tableId)
    {
        // Bypasses the cap; the caller chooses the list.
        this.listUnit.Add(new Unit(tableId));

        if (!this.listUnitIdHad.Contains(tableId))
        {
            this.listUnitIdHad.Add(tableId);
        }
    }
    public void AddUnitReserveDirect(int tableId)
    {
        this.listUnitReserve.Add(new Unit(tableId));

        if (!this.listUnitIdHad.Contains(tableId))
        {
            this.listUnitIdHad.Add(tableId);
        }
    }

    /// <summary>
    /// 공격력 계산 후 발동시킬 유닛 재정렬
    /// </summary>
    public void RecalculateKnightInven()
    {
        // Counts every active unit, special ones included, unlike the cap check in AddUnitInGame.
        int activeKnightCount = this.listUnit.Count;
        int maxKnightCount = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        // Sorts ascending by base table power without the upgrade level. The comparer never
        // returns 0, so units of equal power keep no fixed order.
        this.listUnit.Sort((leftUnit, rightUnit) =>
        {
            
            int l = N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID);
            int r = N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID);

            if (l < r)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });

        this.listUnitReserve.Sort((leftUnit, rightUnit) =>
        {
            int l = N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID);
            int r = N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID);

            if (l < r)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });

        // Fills free active places from the strongest end of the reserve. With a cap of 4, two
        // active units and reserve powers 3, 5 and 9, the units of power 9 and 5 move over and 3
        // stays. An active list already over the cap is left as is.
        if (maxKnightCount > activeKnightCount)
        {
            if (this.listUnitReserve.Count > 0)
            {
                for (int index = 0; index < maxKnightCount - activeKnightCount; ++index)
                {
                    if (this.listUnitReserve.Count > 0)
                    {
                        var unit = this.listUnitReserve[this.listUnitReserve.Count - 1];
                        this.listUnit.Add(unit);
                        this.listUnitReserve.Remove(unit);
                    }
                }
            }
        }

        // Both lists are sorted again because promoted units were appended at the end.
        this.listUnit.Sort((leftUnit, rightUnit) =>
        {
           
            int l = N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID);
            int r = N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID);

            if (l < r)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });

        this.listUnitReserve.Sort((leftUnit, rightUnit) =>
        {
            
            int l = N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID);
            int r = N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID);

            if (l < r)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by callers change the inventory.
    /// </summary>
    public List<Unit> GetUnitList()
    {
        return this.listUnit;
    }
    public List<int> GetUnitIdListHad()
    {
        return this.listUnitIdHad;
    }

    public List<int> GetUnitIdListExclude()
    {
        return this.listUnitExclude;
    }

    public List<Unit> GetUnitListReserve()
    {
        return this.listUnitReserve;
    }

    public Dictionary<int, int> GetUnitLevelDictionary()
    {
        return this.dicUnitLevel;
    }

    public List<Cannon> GetCannonList()
    {
        return this.listCannon;
    }

    public Cannon GetCannonFromSlot(int inSlot)
    {
        // Returns the first cannon with the slot, or null.
        Cannon result = null;

        foreach (var val in this.listCannon)
        {
            if (val.cannonSlot == inSlot)
            {
                result = val;
                break;
            }
        }
        return result;
    }

    public void AddDefaultCannon(int inSlot)
    { 

        // A slot holds at most one cannon, so a repeat call does nothing.
        List<Cannon> cannonList = this.GetCannonList();
        foreach (var val in cannonList)
        {
            if (val.cannonSlot == inSlot)
            {
                return;
            }
        }

        Cannon cannon = new Cannon(inSlot);

        cannonList.Add(cannon);
        // A new cannon starts with one level-0 ball, so GetCannonLevel reports 1.
        this.AddCannonball(inSlot);
    }

    public CannonBall AddCannonball( int inSlot )
    {
        // Returns null and adds nothing when no cannon sits at inSlot.
        CannonBall cannonBall = null;

        Cannon cannon = this.GetCannonFromSlot(inSlot);
        if(cannon != null)
        {          
            List<CannonBall> listBall = cannon.GetBallList();
            cannonBall = new CannonBall(0);
            listBall.Add(cannonBall);
        }

        return cannonBall;
    }

    public int GetKnightLevel(int unitId)
    {
        // Knights that were never upgraded read 0.
        int result = 0;

        if (dicUnitLevel.ContainsKey(unitId))
        {
            result = dicUnitLevel[unitId];
        }

        return result;
    }

    public void SetKnightLevel(int unitId, int unitLevel)
    {
        if (dicUnitLevel.ContainsKey(unitId))
        {
            dicUnitLevel[unitId] = unitLevel;
        }
        else
        {
            dicUnitLevel.Add(unitId, unitLevel);
        }
    }

    public bool CanUpgrade(int knightId)
    {
        // Upgrade is allowed while the stored level is below the maximum of the knight's upgrade
        // table, for example level 2 with a maximum of 5.
        int upgradeReqTableId = N5Data.Static.GetUpgradeFromKnightTable(knightId);
        int upgradeMax = N5Data.Static.GetUpgradeMax(upgradeReqTableId);
        int curUpgrade = this.GetKnightLevel(knightId);

        return upgradeMax > curUpgrade;
    }

    public bool HaveAlreadyKnight(int knightId)
    {
        return listUnitIdHad.Contains(knightId);
    }
	
    /// <summary>
    /// Sums only the active list, at each unit's upgrade level. Reserve units and excluded ids add
    /// nothing, and every copy of an id adds its own power.
    /// </summary>
    public int GetAttackPower()
    {
        int attackPower = 0;
        foreach(var unit in listUnit)
        {
            if(listUnitExclude.Contains(unit.tableID))
            {
                continue;
            }
            int level = N5Inven.Static.GetKnightLevel(unit.tableID);
            int power = N5Data.Static.GetPowerFromKnightTable(unit.tableID, level);

            attackPower += power;
        }
        return attackPower;
    }

    /// <summary>
    /// Scales baseKillPoint by the wave and a type factor: 1 for normal, 1.8 for leader, 2.2 for
    /// boss and 4.0 for gold. With a base of 10 at wave 3, a leader gives 54; any other type gives
    /// 0.
    /// </summary>
    public int GetKillPoint( int levelOfMob, N5UnitBlock.Type typeOfMob, int inStage, int inWave)
    {       
        float temp = 0.0f;
        float averageMobCountForStage = N5Data.Static.GetAverageMobCountByStep(inStage, 10);
        if (typeOfMob == N5UnitBlock.Type.NORMAL)
        {
            temp = (float)N5Config.Static.baseKillPoint * inWave;
        }
        if (typeOfMob == N5UnitBlock.Type.LEADER)
        {
            temp = (float)N5Config.Static.baseKillPoint * inWave * 1.8f;
        }
        if (typeOfMob == N5UnitBlock.Type.BOSS)
        {
            temp = (float)N5Config.Static.baseKillPoint * inWave * 2.2f;
        }
        if (typeOfMob == N5UnitBlock.Type.GOLD)
        {
            temp = (float)N5Config.Static.baseKillPoint * inWave * 4.0f;
        }
        return Mathf.RoundToInt(temp);
    }

	
    /// <summary>
    /// Thunder and spear trap costs depend on the princess level, while the heal cost is a fixed
    /// config value.
    /// </summary>
    public int GetSpellCostThunder()
    {
        return N5Data.Static.GetCostFromLevelTable_Skill1(N5Inven.Static.princessLevel);
    }

    public int GetSpellCostSpearTrap()
    {
        return N5Data.Static.GetCostFromLevelTable_Skill2(N5Inven.Static.princessLevel);
    }

    public int GetSpellCostHeal()
    {
        return N5Config.Static.spellCostGoldHeal;
    }
	


    public int GetWatchAdReward(int inLevel)
    {
        return N5Data.Static.GetAdRewardLevelTable(inLevel);
    }
	
    /// <summary>
    /// Counts non-special knights across both lists; GetHaveKnightActive counts only the active
    /// list.
    /// </summary>
    public int GetHaveKnight()
    {
        int result = 0;

        foreach(var unit in listUnit)
        {
            if(N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            {
                continue;
            }

            ++result;
        }

        foreach (var unit in listUnitReserve)
        {
            if (N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            {
                continue;
            }

            ++result;
        }

        return result;
    }

    public int GetHaveKnightActive()
    {
        int result = 0;

        foreach (var unit in listUnit)
        {
            if (N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            {
                continue;
            }

            ++result;
        }

        return result;
    }

    void Awake()
    {
        // Every instance overwrites this in Awake, so the last one to wake serves all static
        // reads.
        Static = this;
    }
    void OnDestroy()
    { 
    }    

    public bool HasSpecialKnight()
    {
        return this.listUnit.Exists(unit => N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            || this.listUnitReserve.Exists(unit => N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID));
    }

    /// <summary>
    /// Puts a unit of knightId at inSlot of the active list: swapped inside the list, or
    /// exchanged with the unit there when it comes from reserve. Calls back when a swap happened.
    /// </summary>
    public void SwapKnightSlot(int inSlot, int knightId, System.Action callback)
    {
        // An out-of-range slot returns without calling back.
        if (inSlot < 0 || inSlot >= this.listUnit.Count)
        {
            return;
        }
        // Uses the first copy found. If it already sits at inSlot, the swap changes nothing but
        // the callback still runs.
        int index = this.listUnit.FindIndex(unit => unit.tableID == knightId);
        if (index >= 0)
        {
            Unit temp = this.listUnit[inSlot];
            this.listUnit[inSlot] = this.listUnit[index];
            this.listUnit[index] = temp;
        }
        else
        {
            index = this.listUnitReserve.FindIndex(unit => unit.tableID == knightId);
            if (index < 0)
            {
                return;
            }
            // The displaced active unit takes the reserve unit's place, so both list sizes stay
            // the same.
            Unit temp = this.listUnit[inSlot];
            this.listUnit[inSlot] = this.listUnitReserve[index];
            this.listUnitReserve[index] = temp;
        }
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// A knight is offered once the princess reaches its display level.
    /// </summary>
    public bool CanDisplay(int knightId)
    {
        return this.princessLevel >= N5Data.Static.GetDisplayLevelKnight(knightId);
    }

    /// <summary>
    /// Copies of the knight owned, deployed and in reserve.
    /// </summary>
    public int GetKnightCount(int knightId)
    {
        return this.listUnit.FindAll(unit => unit.tableID == knightId).Count
            + this.listUnitReserve.FindAll(unit => unit.tableID == knightId).Count;
    }

    /// <summary>
    /// A cannon's level is the number of balls it holds (0 for no cannon).
    /// </summary>
    public int GetCannonLevel(Cannon inCannon)
    {
        return inCannon == null ? 0 : inCannon.GetBallList().Count;
    }
}
