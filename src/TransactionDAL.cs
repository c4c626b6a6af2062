/*
 * Posts a transaction DTO, serialized under the key transaction, with the current login token and
 * passes the server's result to the callback.
 */
using System.Collections;

public class TransactionDAL
{
    public static void HandleTransaction(TransactionDTO transaction, ServerCall.CompleteCallback callback)
    {
        var urlMethodCall = "Transaction/HandleTransaction";

        var callData = new Hashtable();
        callData.Add("transaction", transaction);

        ServerCall.ExecuteAuthedCall(GameParameters.Instance.loginToken, urlMethodCall, callback, callData, null, true);
    }
}
