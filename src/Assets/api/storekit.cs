/*
 * Declares GameCenter and StoreKit as static classes whose Clear methods do nothing.
 */
using UnityEngine;



[ValvaTix.AutoRecycle]
public static class GameCenter
{
    public static void Clear()
    {
    }
}

[ValvaTix.AutoRecycle]
public static class StoreKit
{
    public static void Clear()
    {
    }
}
