/*
 * Extends the storage animation with an optional work sprite that plays while working, stops when
 * idle, and is hidden before the base SetDestory and SetInUpdate handling runs.
 */
using UnityEngine;

public class MineAnim : StorageAnim
{
    public tk2dAnimatedSprite WorkObject;

    public void SetWork()
    {
        // Calls StorageAnim's SetIdle directly, not the override, so WorkObject is not stopped
        // just before it plays.
        base.SetIdle();
        if(StorageNumObject != null)
            (StorageNumObject as tk2dAnimatedSprite).SetFrame(StorageLevel);
        if (WorkObject != null)
        {
            WorkObject.Play();
        } 
    }

    public override void SetIdle()
    {
        base.SetIdle();
        if(WorkObject!= null)
        {
            WorkObject.Stop();
        }
    }
    public override void SetDestory()
    {
        if (WorkObject != null)
        {
            WorkObject.gameObject.SetActive(false);
        }
        base.SetDestory();
    }
    public override void SetInUpdate()
    {
        if (WorkObject != null)
        {
            WorkObject.gameObject.SetActive(false);
        }
        base.SetInUpdate();
    }
}
