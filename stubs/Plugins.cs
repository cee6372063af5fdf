// Stand-ins, not the vendors' code: CnControls' joystick asset (its axes are the host's Input axes)
// and the share plug-in (it prints what it was asked to share).
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        public static float GetAxis(string axisName) => Input.GetAxis(axisName);
    }
}

public static class SocialNetworks
{
    public static void ShareURL(string title, string url) => Debug.Log("[Share] " + title + " " + url);
}
