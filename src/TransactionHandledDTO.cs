/*
 * Serializable transaction outcome: a success flag and the robot parts received.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TransactionHandledDTO {
	public bool success;
	public List<RobotPart> receivedParts;
}
