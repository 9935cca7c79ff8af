using System;

// 待同步到服务器的训练操作
public class ArmyDataEx2
{
	// 数值随 "tr" 同步给服务器
	public enum DataType
	{
		AddToTrain = 0,
		AddToTemple,
		TrainToBuffer,
		TempleToBuffer,
		TrainToStorage,
		TempleToStorage,
		TrainBufToStorage,
		TempleBufToStorage,
		StorageRemove,
		RemoveFromTemple,
		RemoveFromTempleBuf,
		RemoveFromTrain,
		RemoveFromTrainBuf,
		TrainMaxLevel,
		FinishArmyNum,
		FinishMagicNum,
		ArmyStartTime,
		TempleStartTime,
	}

	public EFObjectID avatar_id;
	public Guid mSlotID;
	public DataType mDateType;
	public int num;

	public ArmyDataEx2(EFObjectID id, Guid slotID, DataType type, int num)
	{
		avatar_id = id;
		mSlotID = slotID;
		mDateType = type;
		this.num = num;
	}
}
