/*
 * Shows one attribute bonus row: the name is looked up in EConfig.sLblProperties by attr, and the
 * value is shown as " + value".
 */
using UnityEngine;

public class AttribBar : MonoBehaviour
{
    public UILabelEx curAttrName;
    public UILabelEx curAttrValue;

    public void Init(EConfig.Attrs attr, int value)
    {
        curAttrName.text = EConfig.sLblProperties[(int)attr];
        curAttrValue.text = " + " + value.ToString();
    }
}
