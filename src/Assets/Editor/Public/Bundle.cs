using UnityEngine;

// Runtime data
public class BloBundle : ScriptableObject
{
    // Stream for asset bundle, used in runtime
    public byte[] a = null;
}

// Editor data
public class BloPacker : ScriptableObject
{
    // Stream for asset bundle, disused in runtime but used in editor
    public byte[] a = null;

    // Stream for dll which is in charge of encryption and decryption
    public byte[] b = null;
}
