using System.Collections;
using UnityEngine;

/// <summary>
/// Data Access Layer to deal with DB and server communication for Gacha
/// </summary>
class GachaDAL {

	/// <summary>
	/// Gets the Gacha
	/// </summary>
	public static void GetGacha( ServerCall.CompleteCallback callback ) {
		// Uses the authenticated call with no parameters.
		var url = "Gacha";

		ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
									  url,
									  callback,
									  null,
									  actionInParallel: true );
	}

	/// <summary>
	/// Post To DataBase
	/// </summary>
    public static void PurchaseTicket(ServerCall.CompleteCallback callback, string poolIdentifier, int ticketCount )
    {
		var url = "Gacha/BuyTicket";
		var requestParameters = new Hashtable();

        requestParameters.Add( "pool_identifier", poolIdentifier );
        requestParameters.Add( "number_of_tickets", ticketCount );

        requestParameters.Add( "platform", Utilities.GetPlatfromName );

		ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
									  url,
                                      callback,
									  requestParameters,
                                      actionInParallel: true );
    }
}
