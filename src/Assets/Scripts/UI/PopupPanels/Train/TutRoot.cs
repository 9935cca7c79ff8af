/*
 * Static tutorial-mode flag stored as an int, where -2 means off. Setting it to true stores 0, and
 * Clear resets it to off.
 */
using UnityEngine;

[ValvaTix.AutoRecycle]
public class TutRoot {

    private static int __sTutorialMode = -2;
    public static bool sTutorialMode
    {
        get
        {
            return __sTutorialMode != -2;
        }
        set
        {
            if (value)
                __sTutorialMode = 0;
            else
                __sTutorialMode = -2;
        }
    }

    public static void Clear()
    {
        __sTutorialMode = -2;
    }
}
