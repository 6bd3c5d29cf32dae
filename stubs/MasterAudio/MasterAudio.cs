// Stand-in for MasterAudio's MasterAudio class: a silent device that logs each sound it is told to play or stop.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static void PlaySound(string sType)
        {
            Debug.Log("MasterAudio play " + sType);
        }

        public static void StopAllOfSound(string sType)
        {
            Debug.Log("MasterAudio stop " + sType);
        }
    }
}
