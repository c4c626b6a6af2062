/*
 * Serializable pair of a transaction id and its data string.
 */
using System;

[Serializable]
public class TransactionDTO {
	public string transactionID;
	public string transactionData;
}
