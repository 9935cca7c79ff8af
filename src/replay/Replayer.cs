/*
 * Plays back a recorded battle by handing recorded deployments to the replay scene on the frames
 * they happened. The Create overload decides the format: the legacy form walks an array of
 * RecordData, and version 2 decodes a byte stream against the army of a Record. StartReplay resets
 * the chosen reader and buffers the first event. UpdateFrame then sends out every event due on the
 * current frame, reports progress to the callback, and ends the battle one frame past the total.
 */
using UnityEngine;

namespace ValvaTix.Replay
{
	internal abstract class Replayer
	{
		private class _2 : Replayer
		{
			private readonly ReplayStream _data;

			private readonly Record _rec;

			private int _nextHero;

			internal override int Version
			{
				get
				{
					return 2;
				}
			}

			public _2(ReplayStream rs, Record rec)
			{
				_data = rs;
				_rec = rec;
			}

			protected override void Reset()
			{
				_totalFrame = _data.TotalFrame;
				RandomManager.instance.seed = _data.RandomSeed;
				// Heroes are used in army order, starting from the first hero entry. The value is
				// -1 when the army has no hero.
				_nextHero = SearchFirstHero(_rec.Army);
				_data._ResetRead();
			}

			protected override void GetNextData()
			{
				int index = 0;
				int pos = 0;
				// Read returns -1 at the end of the stream, and no further events are played after
				// that.
				_nextFrame = _data.Read(ref index, ref pos);
				if (_nextFrame == -1)
				{
					return;
				}
				AvatarData avatarData;
				// Index 255 places the small castle, 254 places the next hero, and any other value
				// is an army index.
				switch (index)
				{
				case byte.MaxValue:
					avatarData = GetSmallCastleData();
					break;
				case 254:
					avatarData = GetHeroData();
					break;
				default:
					avatarData = GetNormalData(index);
					break;
				}
				if (avatarData == null)
				{
					// An event that cannot be resolved ends the event stream, so no later event is
					// played.
					_nextFrame = -1;
					return;
				}
				avatarData.friend = true;
				avatarData.leftTopPos = pos;
				avatarData.uniqueID = 0;
				_nextData = avatarData;
			}

			private AvatarData GetNormalData(int index)
			{
				Record.Unit[] army = _rec.Army;
				if (index < 0 || index >= army.Length)
				{
					return null;
				}
				Record.Unit unit = army[index];
				EFObjectID iD = unit.ID;
				// Hero entries can only be reached through the 254 code, never by index.
				if (iD >= EFObjectID.HTH_A && iD <= EFObjectID.HTH_D)
				{
					return null;
				}
				return new AvatarData
				{
					objectID = (int)iD,
					level = unit.Level
				};
			}

			private AvatarData GetHeroData()
			{
				Record.Unit[] army = _rec.Army;
				if (_nextHero < 0 || _nextHero >= army.Length)
				{
					return null;
				}
				// Each hero event moves _nextHero forward, so the following hero event uses the
				// next army entry. That entry must also be a hero, or the stream ends.
				Record.Unit unit = army[_nextHero++];
				EFObjectID iD = unit.ID;
				if (iD < EFObjectID.HTH_A || iD > EFObjectID.HTH_D)
				{
					return null;
				}
				HeroData heroData = new HeroData
				{
					objectID = (int)iD,
					level = unit.Level
				};
				_data.ReadExtra(heroData);
				// HP is computed after ReadExtra, from the star value the hero holds at that
				// point.
				heroData.hp = EFUtility.GetHeroPreData().GetData(iD).GetUpgradeData(heroData.starValue)
					.GetHP(unit.Level);
				return heroData;
			}

			private AvatarData GetSmallCastleData()
			{
				SmallCastleData smallCastleData = new SmallCastleData
				{
					objectID = 99
				};
				// The banner comes from the opponent's union for Defence and Other records and
				// from the player's own guild for Attack. It is 0 when there is no union or guild.
				switch (_rec.Class)
				{
				case ResultClass.Defence:
				case ResultClass.Other:
					if (_rec.Opponent.HasUnion)
					{
						smallCastleData.level = _rec.Opponent.Union.Banner;
					}
					else
					{
						smallCastleData.level = 0;
					}
					break;
				case ResultClass.Attack:
				{
					GuildInfoData guildInfo = XCPlayerManager.Me.GuildInfo;
					if (guildInfo.HasGuild)
					{
						smallCastleData.level = guildInfo.BannerId;
					}
					else
					{
						smallCastleData.level = 0;
					}
					break;
				}
				}
				_data.ReadExtra(smallCastleData.mArmy);
				return smallCastleData;
			}

			private int SearchFirstHero(Record.Unit[] army)
			{
				if (army == null)
				{
					return -1;
				}
				for (int i = 0; i < army.Length; i++)
				{
					EFObjectID iD = army[i].ID;
					if (iD >= EFObjectID.HTH_A && iD <= EFObjectID.HTH_D)
					{
						return i;
					}
				}
				return -1;
			}
		}

		private class _Legacy : Replayer
		{
			private readonly RecordData[] _data;

			private int _p;

			internal override int Version
			{
				get
				{
					return 1;
				}
			}

			public _Legacy(RecordData[] data)
			{
				_data = data;
			}

			protected override void Reset()
			{
				BattleData battleData = XCPlayerManager.instance.battleData;
				_totalFrame = battleData.BattleTime;
				RandomManager.instance.seed = battleData.RandSeed;
				_p = 0;
			}

			protected override void GetNextData()
			{
				// Past the last entry the next frame becomes -1, and no more events are produced.
				if (_p >= _data.Length)
				{
					_nextFrame = -1;
					return;
				}
				RecordData recordData = _data[_p++];
				_nextFrame = recordData.ReleaseTime;
				_nextData = recordData.data;
			}
		}

		private IReplayerCallback _callback;

		private int _frame;

		private int _totalFrame;

		private int _nextFrame;

		private AvatarData _nextData;

		internal abstract int Version { get; }

		protected abstract void Reset();

		protected abstract void GetNextData();

		protected Replayer()
		{
		}

		public void StartReplay()
		{
			if (_callback == null)
			{
				// The callback defaults to the ReplayUI. Exit clears it, so the next StartReplay
				// fetches it again.
				_callback = BrareVioManager.instance.ReplayUI;
			}
			_callback.OnReplayStart();
			Reset();
			GetNextData();
			_frame = 0;
		}

		public void UpdateFrame()
		{
			// num is the number of frames left. With a total of 100, frames 0 to 100 play and the
			// call at frame 101 ends the replay. Incrementing first moves the difference to -2, so
			// later calls never reach the end branch again.
			int num = _totalFrame - _frame;
			if (num == -1)
			{
				_frame++;
				_EndReplay();
				return;
			}
			// Progress is the frames left times this frame's deltaTime, rounded up: 90 frames at
			// 0.02 gives 2.
			_callback.OnReplayUpdate(Mathf.CeilToInt((float)num * Time.deltaTime));
			if (_nextFrame != -1)
			{
				XCReplaySceneManager xCReplaySceneManager = (XCReplaySceneManager)EFCamera.instance.activeSceneManager;
				// Every event stamped with the current frame is sent out before the frame
				// advances.
				while (_nextFrame == _frame && _nextData != null)
				{
					EFObjectID objectID = (EFObjectID)_nextData.objectID;
					// IDs strictly between HTH_Close and TMP_AssassinMagic are spells cast at the
					// event's position. Every other ID creates a unit and then refreshes the AI.
					if (objectID > EFObjectID.HTH_Close && objectID < EFObjectID.TMP_AssassinMagic)
					{
						xCReplaySceneManager.CastMagic(objectID, EFUtility.OneDimenToWorldPos(_nextData.leftTopPos, ObjectType.OT_Avatar), _nextData.level);
					}
					else
					{
						xCReplaySceneManager.OnCreate(_nextData);
						xCReplaySceneManager.UpdateAI();
					}
					GetNextData();
				}
			}
			_frame++;
		}

		private void _EndReplay()
		{
			XCReplaySceneManager xCReplaySceneManager = EFCamera.instance.activeSceneManager as XCReplaySceneManager;
			if (!(xCReplaySceneManager == null))
			{
				xCReplaySceneManager.EndBattle();
				_callback.OnReplayEnd();
			}
		}

		internal void Exit()
		{
			_callback = null;
		}

		internal static Replayer Create(RecordData[] data)
		{
			return new _Legacy(data);
		}

		internal static Replayer Create(byte[] data, int offset, Record rec)
		{
			// The stream is built from the bytes between offset and the end of the array, sliced
			// by BinSlice.
			byte[] data2 = Manager.BinSlice(data, offset, data.Length - offset);
			return new _2(new ReplayStream(data2), rec);
		}
	}
}
