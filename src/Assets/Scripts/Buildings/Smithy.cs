/// <summary>
/// Building that sets its mine-style animation back to working after an upgrade completes or the
/// building resets.
/// </summary>
public class Smithy : EFBuilding
{
    protected override void Select()
    {
        base.Select();
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
        (mAnim as MineAnim).SetWork();
    }

    public override void Reset()
    {
        base.Reset();
        (mAnim as MineAnim).SetWork();
    }
}
