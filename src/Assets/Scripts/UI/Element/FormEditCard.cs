using UnityEngine;

/// <summary>
/// 阵型编辑中未摆放建筑的卡片：显示建筑模型和剩余数量，点击后把一个该建筑放到地图上摆放
/// </summary>
public class FormEditCard : MonoBehaviour
{
  public  Transform                   iconRoot;
  public  UILabel                     lblNumber;
  public  UILabel                     lblLevel;
  public  GameObject                  selectedMark;

  public  EFObjectID                  mObjectID;
  public  int                         mLevel;
  public  EFObjectID                  heroID = EFObjectID.ID_None;

  private int                         mNumber;

  public void Init(EFObjectID objectID, int number, int level)
  {
    mObjectID = objectID;
    mLevel = level;
    BuildingInfoUI.CreateBuildingIcon(objectID, level, iconRoot);
    lblLevel.text = level.ToString();
    SetNumber(number);
    UnSelect();
  }

  public void SetNumber(int number)
  {
    mNumber = number;
    lblNumber.text = "X" + number;
  }

  public void AddNumber()
  {
    SetNumber(mNumber + 1);
  }

  public void UnSelect()
  {
    selectedMark.SetActive(false);
  }

  public void OnClick()
  {
    if (mNumber <= 0)
    {
      return;
    }

    BrareVioManager.instance.formEditUI.ClearAllSelect();
    selectedMark.SetActive(true);

    EFObject building = EFCamera.instance.activeSceneManager.OnCreate(mObjectID, EFCamera.instance.GetCenter(), mLevel);
    RallyPoint rallyPoint = building as RallyPoint;
    if (rallyPoint != null)
    {
      rallyPoint.heroID = heroID;
    }
  }
}
