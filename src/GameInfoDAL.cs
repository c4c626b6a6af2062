/*
 * Requests startup data from the server for the running platform. GetGameInfo sends an uppercase
 * targetPlatform through the plain ServerCall.ExecuteCall, without a login token.
 * GetAssetBundleInfo passes a lowercase platform name to a separate asset bundle call.
 */
using System.Collections;
using UnityEngine;

public class GameInfoDAL {

	/// <summary>
	/// Get GameInfo from server
	/// </summary>
	/// <param name="callback">Function to be executed when call completes</param>
	public static void GetGameInfo( ServerCall.CompleteCallback callback ) {
		var url = "GameInfo/GetGameInfo";

		var parameters = new Hashtable();

		// Platforms not listed here leave the table empty, so no targetPlatform is sent.
		switch ( Application.platform ) {
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				parameters.Add( "targetPlatform", "EDITOR" );
				break;
			case RuntimePlatform.IPhonePlayer:
				parameters.Add( "targetPlatform", "IOS" );
				break;
			case RuntimePlatform.Android:
				parameters.Add( "targetPlatform", "ANDROID" );
				break;
		}


		ServerCall.ExecuteCall( url, callback, parameters, null, true );
	}



	public static void GetAssetBundleInfo( ServerCall.CompleteCallback callback ) {
		// Stays null on any platform other than the two editors, iOS and Android.
		string targetPlatform = null;

		switch ( Application.platform ) {
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				targetPlatform = "editor";
				break;
			case RuntimePlatform.IPhonePlayer:
				targetPlatform = "ios";
				break;
			case RuntimePlatform.Android:
				targetPlatform = "android";
				break;
		}

		ServerCall.ExecuteAssetBundlesInfoServerCall( targetPlatform,
													  callback );
	}
}
