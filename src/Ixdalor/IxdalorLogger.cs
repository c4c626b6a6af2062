/*
 * Static helpers print tagged messages through Unity's print, and both do nothing while the static
 * LoggingEnabled flag is false.
 */
using UnityEngine;

namespace Ixdalor {
public class IxdalorLogger : MonoBehaviour {
	
	public static bool LoggingEnabled = true;
	
    public static void exceptionLog(object obj) {
		if(!LoggingEnabled) return;
		MonoBehaviour.print("MBUnityLogger[GameException]: " + obj);
    }
	
    public static void log(object obj) {
		if(!LoggingEnabled) return;
					  MonoBehaviour.print("MBUnityLogger[Log]: " + obj);
	}
	
}

}
