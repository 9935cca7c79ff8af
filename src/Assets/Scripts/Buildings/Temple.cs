/*
 * Temple building that flags the train level for update after it is built or upgraded.
 */
using ValvaTix;

public class Temple : EFBuilding
{
    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
        // Train info is refreshed before the flag is raised.
        TrainInfo.Refresh();
        EFGameManager.instance.mNeedUpdateTrainLevel = true;
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();
        EFGameManager.instance.mNeedUpdateTrainLevel = true;
    }
}
