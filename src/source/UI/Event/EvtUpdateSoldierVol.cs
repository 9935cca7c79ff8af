/*
 * Posts the current and total union soldier volume given at construction.
 */
using UnityEngine;

public class EvtUpdateSoldierVol : WWWMessage
{
    public EvtUpdateSoldierVol(int curVol, int totalVol):base("union.updateSoldierVol")
    {
        AddData("cur_vol", curVol);
        AddData("total_vol", totalVol);
    }
}
