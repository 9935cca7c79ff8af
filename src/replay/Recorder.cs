/*
 * Records battle input into the replay stream, stamping each entry with the current frame number.
 * The expected order is StartRecord, then NextFrame once per frame with Record calls in between,
 * then EndRecord.
 */
using System.Collections.Generic;

namespace ValvaTix.Replay
{
	internal class Recorder : ReplayStream
	{
		private bool _running;

		private int _frame;

		public Recorder()
		{
		}

		public void NextFrame()
		{
			_frame++;
			// Whenever recording is not running, each NextFrame ends the active battle if there is
			// one.
			if (_running)
			{
				return;
			}
			XCBattleSceneManager xCBattleSceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
			if (xCBattleSceneManager != null)
			{
				xCBattleSceneManager.EndBattle();
			}
		}

		public void StartRecord()
		{
			_ResetWrite();
			_running = true;
			_frame = 0;
			// The server timestamp seeds the random generator and is also stored as the battle's
			// seed, which the legacy replayer reuses.
			RandomManager.instance.seed = ((XCPlayerManager.instance.battleData.RandSeed = (int)EFGlobal.ServerTimeStamp));
		}

		public void EndRecord()
		{
			_running = false;
		}

		public void Record(int index, int pos)
		{
			Write(_frame, pos, index);
		}

		public void Record(HeroData hd)
		{
			Write(_frame, hd);
		}

		public void Record(int pos, List<ArmyData> reinf)
		{
			Write(_frame, pos, reinf);
		}

		protected override void AppendTail(byte[] output, int offset)
		{
			// The frame count is written in two bytes, low byte first: frame 300 is written as 44,
			// 1. Frames above 65535 wrap.
			output[offset] = (byte)_frame;
			output[offset + 1] = (byte)(_frame >> 8);
		}
	}
}
