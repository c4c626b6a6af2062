/*
 * Three static wrappers post replay data or IDs to the Replay endpoints through
 * ServerCall.ExecuteCall, each with internetRequired set and no login token added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReplayDAL  
{
    public static void SubmitReplay(ReplayDTO replayDTO, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "Replay/SubmitReplay";

        var callData = new Hashtable();
		// When ServerCall builds the body, it serializes the DTO with JsonUtil under the key
		// replayDTO.
		callData.Add("replayDTO", replayDTO);

        ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, true);
    }

    public static void GetReplay(string replayID, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "Replay/GetReplay";

        var callData = new Hashtable();
        callData.Add("replayID", replayID);

        ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, true);
    }

    public static void GetReplaysList(List<string> replayIDsList, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "Replay/GetReplaysList";

        var callData = new Hashtable();
        // The whole list is serialized as one JSON value under replayIDsList.
        callData.Add("replayIDsList", replayIDsList);

        ServerCall.ExecuteCall(urlMethodCall, callback, callData, null, true);
    }

}
