/*
 * Hides the abandon button unless the predefined data allows abandoning and the city war is in War
 * status.
 */
using UnityEngine;

public class CWCityOperationButtonAbandon : CWCityOperationButton
{
    protected override void OnClick()
    {
    }

    public override void Init(CWCity city)
    {
        if (!CityWarData.sPredefinedData.m_EnableAbandon || CityWarData.Instance.mStatus != CityWarData.Status.War)
        {
            gameObject.SetActive(false);
            return;
        }
    }
}
