/*
 * Asks the server for a battle opponent (version 2) and, when the reply arrives, fills the
 * opponent id and battle data before telling the game manager. The reply is ignored unless the
 * game's target mode is one of the four battle modes. Sentinel ids are turned into dialogs or a
 * reset message, and the search stops there. Any exception is logged with the JSON-encoded reply,
 * flushed and rethrown, and the debugger section is always closed in finally.
 */
#define SCRIPT_DEBUGGER

using System.Collections;


using UnityEngine;

public class EvtSearchOpponent : CommonWWWEvent
{
	public EvtSearchOpponent() : base("api.searchOpponent")
	{
		AddData("v", 2);
	}

	protected override void response(int code)
	{
		var game = EFGameManager.instance;
		if (game == null) return;

		switch (game.toMode)
		{
			case GameMode.MODE_Battle:
			case GameMode.MODE_CITY_Battle:
			case GameMode.MODE_PVP:
			case GameMode.MODE_WAR:
				break;
			default:
				return;
		}

		try
		{
			ScriptDebugger.Begin("ESO2");

			var main = RecvData;
			var op = XCPlayerManager.instance.Opponent;

			// The GUID is assigned before it is checked, so a sentinel such as "-1" is left stored
			// on the opponent.
			if (!CheckOpponentId(op.GUID = (string)main["opponent_id"]))
			{
				// Clearing isLock on a failed search lets the game act again without waiting for a
				// battle.
				game.isLock = false;
				return;
			}

			var btd = XCPlayerManager.instance.battleData;
			btd.BattleID = (string)main["battle_id"];
			btd.AttackPoints = Table2Array(main, "attack");
			btd.BeAttackPoints = Table2Array(main, "beattack");
			// melee and melee_r fall back to -1 when the reply leaves them out.
			btd.EmpireMeleeAdd = GetIntegerOrDefault(main, "melee", -1);
			btd.EmpireMeleeRemain = GetIntegerOrDefault(main, "melee_r", -1);
			// IsNPC depends only on whether the key exists, not on its value.
			btd.IsNPC = main.ContainsKey("npc");

			game.OnOpponentSearched(op.GUID);
		}
		catch
		{
			if (RecvData != null)
				ScriptDebugger.Log("rdt", CustomPlugins.Json.Encode(RecvData));
			ScriptDebugger.Flush();
			throw;
		}
		finally
		{
			ScriptDebugger.End();
		}
	}

	/// <summary>
	/// Reads keys star_0 up to star_(n-1), where n is the number of entries in the sub-table. A
	/// table holding star_0, star_1 and star_2 gives a three-element array in that order.
	/// </summary>
	static int[] Table2Array(Hashtable main, string key)
	{
		var star = main[key] as Hashtable;
		ScriptDebugger.IsNull(key, star);
		var pts = new int[star.Count];
		for (var i = 0; i < pts.Length; i++)
			pts[i] = GetInteger(star["star_" + i]);
		return pts;
	}

	/// <summary>
	/// "-1" and "-3" both show a no-opponent dialog, with different text, that returns the player
	/// to the build scene. "-2" asks for a status-error reset. Any other id is treated as a real
	/// opponent.
	/// </summary>
	static bool CheckOpponentId(string id)
	{
		switch (id)
		{
			case "-1":
				DialogUI.InitSimpleA(OnNoOpponentFind, COCLocalization.L.IRT_NO_OPPONENT);
				return false;
			case "-2":
				EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_STATUS_ERROR);
				return false;
			case "-3":
				DialogUI.InitSimpleA(OnNoOpponentFind, COCLocalization.L.IRT_NO_OPPONENT3);
				return false;
			default:
				return true;
		}
	}

	static void OnNoOpponentFind()
	{
		// DontRequireReceiver keeps SendMessage from reporting an error when nothing handles
		// BattleToBuild.
		BrareVioManager.instance.SendMessage("BattleToBuild", SendMessageOptions.DontRequireReceiver);
	}
}
