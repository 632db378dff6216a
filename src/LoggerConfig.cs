/*
 * Turns Unity's global logger on or off at Start, which affects all Debug logging.
 */
using UnityEngine;

public class LoggerConfig : MonoBehaviour
{
    public bool ActivateLog = false;

    static ILogger logger = Debug.unityLogger;

    // Use this for initialization
    void Start()
    {
        logger.logEnabled = ActivateLog;
    }
}
