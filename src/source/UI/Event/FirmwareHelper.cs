using UnityEngine;

/// <summary>
/// 设备信息：品牌、型号、系统版本和网络类型，随问题反馈上报
/// </summary>
public class FirmwareHelper
{
    private static FirmwareHelper sInstance = null;
    public static FirmwareHelper Instance
    {
        get
        {
            if (null == sInstance)
            {
                sInstance = new FirmwareHelper();
            }
            return sInstance;
        }
    }

    public string Brand { get; private set; }
    public string Model { get; private set; }       // 以空格开头，Brand + Model 即完整的设备名
    public string Release { get; private set; }

    private FirmwareHelper()
    {
        string device = SystemInfo.deviceModel;
        int split = device.IndexOf(' ');
        Brand = split < 0 ? device : device.Substring(0, split);
        Model = split < 0 ? string.Empty : device.Substring(split);
        Release = SystemInfo.operatingSystem;
    }

    public string ProvidersName
    {
        get
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return "WIFI";
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return "MOBILE";
                default:
                    return "NONE";
            }
        }
    }
}
