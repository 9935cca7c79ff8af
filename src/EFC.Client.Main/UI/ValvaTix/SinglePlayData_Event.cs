/*
 * Loads single-play progress from the server. One request (m = 0) refreshes the energy fields and
 * the star ratings of every stage. The other (m = 1) refreshes only the current energy and the
 * last recovery time, then notifies BattleChooseUI. Both write into the shared
 * SinglePlayData.Instance.
 */
namespace ValvaTix
{
    using CustomAttributes;
    using COCLocalization;

    public class EvtRequestAllData : CommonWWWEvent
    {
        public EvtRequestAllData()
            : base("api.singlePlay")
        {
            AddData("m", 0);
        }

        /// <summary>
        /// Reads a string with one digit per stage and writes each digit as that stage's star count
        /// at difficulty index dif, then returns the sum. For example, "3102" over four stages sets
        /// 3, 1, 0 and 2 and returns 6. A missing key returns 0 and leaves every stage untouched.
        /// </summary>
        int _updStage(string key, int dif, SinglePlayData spd)
        {
            object boxed = RecvData[key];
            if(boxed == null)
            {
                return 0;
            }

            string stars = (string) boxed;
            int r = 0;
            SinglePlayData.Stage[] stages = spd.Stages;
            // Each stage is reset to -1 first. Stages past the end of the string, or whose
            // character is outside '0' to '3', therefore end up at -1 instead of keeping old
            // values.
            foreach(SinglePlayData.Stage stage in stages) stage[dif].Star = -1;
            for(int i = 0; i < stars.Length && i < stages.Length; ++i)
            {
                int star = stars[i] - '0';
                if(star < 0 || star > 3)
                {
                    continue;
                }
                stages[i][dif].Star = star;
                r += star;
            }
            return r;
        }

        protected override void response(int code)
        {
            if(code != 0) { return; }

            SinglePlayData spd = SinglePlayData.Instance;
            spd.CurrentEnergy = GetInteger("ecu");
            spd.MaxEnergy = GetInteger("emx");
            spd.LastRecoverTime = (uint) GetInteger("lrt");
            spd.RecoverInterval = GetInteger("ri");

            spd.NormalStar = (WorseInt) _updStage("nml", 0, spd);
            spd.HardStar = _updStage("hrd", 1, spd);
            // Six per stage, which matches three stars on each of the two difficulties filled
            // above.
            spd.TotalStar = 6 * spd.Stages.Length;
        }
    }

    public class EvtRequestEnergyData : CommonWWWEvent
    {
        public EvtRequestEnergyData()
            : base("api.singlePlay")
        {
            AddData("m", 1);
        }

        protected override void response(int code)
        {
            switch(code)
            {
                case 0:
                    {
                        SinglePlayData spd = SinglePlayData.Instance;
                        spd.CurrentEnergy = GetInteger("ecu");
                        spd.LastRecoverTime = (uint) GetInteger("lrt");
                        BattleChooseUI.RequestEnergyDataReturn();
                    }
                    break;
                default:
                    EFGlobal.instance.MessageNeedReset(code, "0");
                    break;
            }
        }
    }
}
