// Stand-in for LucidSightTools: LSLog, the Colyseus SDK's log helper, writing through Debug.Log.
using UnityEngine;

namespace LucidSightTools
{
    public static class LSLog
    {
        public static void Log(object message) => Debug.Log(message);
    }
}
