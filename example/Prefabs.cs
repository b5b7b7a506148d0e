// The play scene's pooled prefabs (LsObjectPool keys): player, knights, cannon, monsters, effects and UI digits.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Host
	{
		/// <summary>
		/// Kept across scene builds so the prefabs are made once.
		/// </summary>
		static GameObject[] playPrefabs;

		/// <summary>
		/// Every asset goes into the list in creation order, so the list's last entry is always the
		/// asset just made.
		/// </summary>
		static GameObject Asset(string name, List<GameObject> list)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			list.Add(go);
			return go;
		}

		static GameObject[] PlayPrefabs()
		{
			// A destroyed first prefab compares as false in Unity, and then all prefabs are
			// rebuilt.
			if (playPrefabs != null && playPrefabs[0])
				return playPrefabs;
			List<GameObject> all = new List<GameObject>();
			GameObject player = Asset("PLAYER", all);
			player.layer = LayerMask.NameToLayer("player");
			player.AddComponent<N5UnitPlayer>();
			N5GuideLine guide = Obj("Guide", player).AddComponent<N5GuideLine>();
			guide.transformArrow = Obj("Arrow", guide.gameObject).transform;
			// The aim arrow sits 2 up and 2 ahead of the player; each dot prefab carries an Image.
			guide.transformArrow.localPosition = new Vector3(0f, 2f, 2f);
			guide.prefabDot = EngineHost.CreatePrefab("Dot");
			guide.prefabDot.AddComponent<Image>();
			guide.prefabDotEnd = EngineHost.CreatePrefab("DotEnd");
			guide.prefabDotEnd.AddComponent<Image>();
			// The four knights and the cannonball all use Ball's body setup.
			foreach (string name in new[] { "KNIGHT_10001", "KNIGHT_10002", "KNIGHT_10003", "KNIGHT_20001", N5UnitPlayer.constPrefabCannonball })
				Ball(Asset(name, all));
			Label("Damage", Asset(N5UnitPlayer.constPrefabCannon, all));
			// Size is in tiles. The boss's 2 gives an 8x4x8 box over 2x2 tiles; the others give
			// 4x4x4.
			Block<N5UnitMonster>(Asset("MOB_SLIME", all), N5UnitBlock.Type.NORMAL, 1);
			Block<N5UnitMonster>(Asset("MOB_GOLD", all), N5UnitBlock.Type.GOLD, 1);
			Block<N5UnitMonster>(Asset("MOB_LEADER", all), N5UnitBlock.Type.LEADER, 1);
			Block<N5UnitMonster>(Asset("BOSS_OGRE", all), N5UnitBlock.Type.BOSS, 2);
			Block<N5UnitBomb>(Asset("BOMB_01", all), N5UnitBlock.Type.BOMB, 1);
			Block<N5UnitKnightJail>(Asset("ADD_KNIGHT", all), N5UnitBlock.Type.JAIL, 1);
			Block<N5UnitKnightJail>(Asset("ADD_KNIGHT_EPIC", all), N5UnitBlock.Type.JAIL, 1);
			Asset("crash_piece", all).AddComponent<N5Crash>();
			// The receiver is evaluated before the right side, so all[all.Count - 1] is SCORE_N
			// here.
			Asset("SCORE_N", all).AddComponent<N5UIScore>().textScore = Label("Score", all[all.Count - 1]);
			foreach (string name in new[] { "ADD_UNIT", "AD_DIGIT" })
				Asset(name, all).AddComponent<N5UIFlyto>().textFly = Label("Digit", all[all.Count - 1]);
			foreach (string name in new[] { "DIGIT_EFFECT_RED", "DIGIT_EFFECT_YELLOW_NORMAL", "DIGIT_EFFECT_YELLOW" })
			{
				GameObject go = Asset(name, all);
				go.AddComponent<N5UIDigitEffect>().textDigit = Label("Digit", go);
				go.AddComponent<TweenPosition>();
			}
			foreach (string name in new[] { "BLOCK", "CRITICAL" })
				Label("Digit", Asset(name, all));
			foreach (string name in new[] { "tile_over", "STUN", "P_Stun", "CFXM_Spell_Fire", "CFX_GroundSmokeExplosionAlt", "CFXM_Spwan", "CFXM_Spwan_Boss", "CFXM_Hit_NormalMob", "CFXM_Explosion" })
				Asset(name, all).AddComponent<ParticleSystem>();
			// the hit popups hide after a delay, so the pool hands them out again
			foreach (string name in new[] { "BLOCK", "CRITICAL", "STUN" })
				all.Find(go => go.name == name).AddComponent<LsDeactivateObject>();
			foreach (GameObject go in all)
				EngineHost.FillPlaceholders(go);
			// The array is cached and returned in creation order.
			return playPrefabs = all.ToArray();
		}

		/// <summary>A knight or cannonball: gravity-free body with a unit sphere.</summary>
		static void Ball(GameObject go)
		{
			// No gravity, so a knight or ball moves only as its velocity is set; its sphere has
			// radius 1.
			go.layer = LayerMask.NameToLayer("knight");
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<SphereCollider>().radius = 1f;
			go.AddComponent<N5UnitMyBase>();
			Obj("Graphic", go).AddComponent<Animator>();
		}

		/// <summary>A field block: kinematic body, a box over its tiles (y 0 to 4), graphic root with animator, HP and damage labels.</summary>
		static T Block<T>(GameObject go, N5UnitBlock.Type type, int size) where T : N5UnitBlock
		{
			go.layer = LayerMask.NameToLayer("enemy");
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			body.useGravity = false;
			BoxCollider box = go.AddComponent<BoxCollider>();
			// Centre y 2 with height 4 puts the box from y 0 to 4.
			box.size = new Vector3(4f * size, 4f, 4f * size);
			box.center = new Vector3(0f, 2f, 0f);
			T block = go.AddComponent<T>();
			block.typeMob = type;
			// Blocks are square, so X and Y take the same tile count.
			block.sizeOfTileX = block.sizeOfTileY = size;
			block.listShield = new List<N5UnitBlock.ShieldDirection>();
			block.graphicRoot = Obj("Graphic", go);
			block.graphicRoot.AddComponent<Animator>();
			block.footHold = Obj("Foothold", go);
			block.footHoldShadow = Obj("Shadow", go);
			GameObject hud = Obj("Hud", go);
			block.textHP = Label("HP", hud);
			block.imageHP = Ui<Image>("HPBar", hud);
			block.textDamage = Label("Damage", hud);
			// The damage label starts hidden.
			block.textDamage.enabled = false;
			return block;
		}
	}
}
namespace Example
{
	public static partial class Host
	{
		/// <summary>An inactive list row template (ListItemUIData and the row component T) with the three skill slots and the digit labels the list code walks.</summary>
		static T ListRow<T>(string name, GameObject content) where T : ListItemBase
		{
			// The template row starts inactive, under the content it is given.
			GameObject row = Obj(name, content, false);
			ListItemUIData data = row.AddComponent<ListItemUIData>();
			T item = row.AddComponent<T>();
			data.arraySelectedPuch = new Transform[3];
			data.arraySelectedBg = new UISprite[3];
			data.arraySelectedIcon = new UISprite[3];
			data.arraySelectedText = new Text[3];
			data.bg_skill_content_background_new = new UISprite[3];
			// Each of the three slots fills index i of all five arrays, which are sized 3 to
			// match.
			for (int i = 0; i < 3; i++)
			{
				GameObject slot = Obj("Skill" + i, row);
				data.arraySelectedPuch[i] = slot.transform;
				data.arraySelectedBg[i] = slot.AddComponent<UISprite>();
				data.arraySelectedIcon[i] = Ui<UISprite>("Icon", slot);
				data.arraySelectedText[i] = Label("Desc", slot);
				data.bg_skill_content_background_new[i] = Ui<UISprite>("New", slot);
			}
			// Each DigitLabel call adds its own Power object, so knight rows end up with two.
			data.textPower = DigitLabel(row, "icon_digit_12");
			N5UIListItemKnight knight = item as N5UIListItemKnight;
			// Only knight rows get the user power label and an inactive skill content holding
			// three hidden knight rows.
			if (knight != null)
			{
				knight.lblUserKnightPower = DigitLabel(row, "icon_digit_4");
				knight.skillContent = Obj("SkillContent", row, false);
				N5Content.ManageArtifact artifact = knight.skillContent.AddComponent<N5Content.ManageArtifact>();
				artifact.creditKnight = Ui<N5UIListItemKnight>("Credit", knight.skillContent, false);
				artifact.speedKnight = Ui<N5UIListItemKnight>("Speed", knight.skillContent, false);
				artifact.poisonKnight = Ui<N5UIListItemKnight>("Poison", knight.skillContent, false);
			}
			return item;
		}

		static LScmDigitLabel DigitLabel(GameObject row, string digit)
		{
			// Builds Power, then PowerGrid with a UIGrid, then Digits with the label, and finally
			// a child named after the digit.
			GameObject grid = Obj("PowerGrid", Obj("Power", row));
			grid.AddComponent<UIGrid>();
			LScmDigitLabel label = Ui<LScmDigitLabel>("Digits", grid);
			Obj(digit, label.gameObject);
			return label;
		}
	}
}
