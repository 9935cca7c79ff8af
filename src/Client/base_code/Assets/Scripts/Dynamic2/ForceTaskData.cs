/*
 * Plain holder for a city id, medal count, force id and task status.
 */
using UnityEngine;

public class ForceTaskData
{
    public WorseInt cityID;
    public WorseInt curMedal;
    public EFObjectID curForce;
    public TaskStatus curStatus;
}
