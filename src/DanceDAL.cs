/*
 * Sends dance sessions to the server. StartDance posts a dance id and difficulty, and
 * SubmitDanceResult posts a result together with a Base64 hash. Both go through
 * ServerCall.ExecuteAuthedCall with the stored login token and run in parallel. Neither returns a
 * value, so the caller's callback is the only way to get the server's reply.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Data Access Layer to deal with DB and server communication for Dances
/// </summary>
class DanceDAL {

	/// <summary>
	/// Submits the dance result to DB
	/// </summary>
    public static void SubmitDanceResult( DanceResultDTO danceResult, string danceResultToken, ServerCall.CompleteCallback callback ) {
        var jsonOutput = danceResult.ToString();

        // The token is appended only to the text being hashed. It is never added to
        // requestParameters, so the request's parameters carry just the result and the hash.
        jsonOutput += danceResultToken;

        var serverChecksum = StringCipher.ComputeBase64Hash( jsonOutput );

        var url = "DanceV2/SubmitDanceResult";
        var requestParameters = new Hashtable();
        requestParameters.Add( "danceResult", danceResult );
        requestParameters.Add( "hash", serverChecksum );

        ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
                                      url,
                                      callback,
                                      requestParameters,
                                      actionInParallel: true
                                    );
    }

    public static void StartDance( int danceId, Dance.Difficulty difficulty, ServerCall.CompleteCallback callback ) {

		var url = "DanceV2/StartDance";
		var requestParameters = new Hashtable();
		requestParameters.Add( "danceId", danceId );
        // The difficulty enum is sent as its integer value, not its name.
        requestParameters.Add( "difficulty", (int)difficulty);

		ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
									  url,
                                      callback,
									  requestParameters,
									  actionInParallel: true );
	}


}
