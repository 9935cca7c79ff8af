/*
 * Shows a one-time operation hint label over an object in the build scene. Init adds the instance
 * to the shared EFObjectUI.sUIHintList and will not run again while it is listed. Clear removes it
 * from that list, which lets a later Init show the hint once more.
 */
using UnityEngine;
using System.Collections.Generic;

public class OperateHint : EFObjectUI {


    protected UILabelEx mNameLabel;

	
    public void Init(float yOffset, string content)
    {
        //只有建造才会显示, 还有就是只有移动提示显示了第一次之后不会显示了
        if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager) ||  EFObjectUI.sUIHintList.Contains(this) )
            return;
		
        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.OperateHint);
        }

        // 第一次建造, 从UI点击那里创建的建筑物, 显示会延迟到建造完成
        if (!EFCamera.instance.activeSceneManager.createBuildingFromUI)
        {
            mActiveNextFrame = true;
        }

        mYOffset = yOffset;

        if (mNameLabel == null)
        {
            Transform trans = mObjectUI.ui.transform.FindChild("Name");
            mNameLabel = trans.GetComponent<UILabelEx>();
        }

        // The literal "!!!" is shown as it is; any other content is treated as a localisation id.
        if (content.Equals("!!!")) //处理错误
        {
            mNameLabel.text = content;
        }
        else
        {
            mNameLabel.localizationId = content;
        }			
		
		EFObjectUI.sUIHintList.Add(this);
    }

   



    protected override void UpdateWorldPos()
    {
        mPos = transform.position;
        mPos.y += mYOffset+0.5f;
    }

    public override void Clear() {
		
		if(EFObjectUI.sUIHintList.Contains(this)) {
			// Removed before base.Clear, so the instance leaves the shared list even though its
			// widgets are torn down afterwards.
			EFObjectUI.sUIHintList.Remove(this);
		}		
        base.Clear();
        mNameLabel = null;
    }
}
