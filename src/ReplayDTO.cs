using System;
using System.Collections.Generic;

/// <summary>
/// A recorded performance: the robot's parts and board, and the moves it made against the dance's
/// audio time.
/// </summary>
[Serializable]
public class ReplayDTO {
    /// <summary>
    /// One move: the animation started at AudioTime, or "ERROR" for error feedback.
    /// </summary>
    [Serializable]
    public class ReplayMoveDTO {
        public string Name;
        public float AudioTime;

        public ReplayMoveDTO() {
        }

        public ReplayMoveDTO(string name, float audioTime) {
            Name = name;
            AudioTime = audioTime;
        }
    }

    public string Id;
    public List<ReplayMoveDTO> MovePlayList = new List<ReplayMoveDTO>();

    public int RobotPartInfoLegsID;
    public int RobotPartInfoTorsoID;
    public int RobotPartInfoArmLeftID;
    public int RobotPartInfoArmRightID;
    public int RobotPartInfoHeadID;
    public string CircuitBoardInfoID;

    /// <summary>
    /// The robot to build for this replay, in slot order legs, torso, left arm, right arm, head.
    /// A method, so it is not sent with the replay.
    /// </summary>
    public RobotConstructorUtil.Configuration GetRobotConfiguration() {
        GameInfoDTO gameInfo = Singleton<GameParameters>.Instance.GameInfo;
        int[] partInfoIds = new int[] { RobotPartInfoLegsID, RobotPartInfoTorsoID, RobotPartInfoArmLeftID, RobotPartInfoArmRightID, RobotPartInfoHeadID };

        RobotConstructorUtil.Configuration configuration = new RobotConstructorUtil.Configuration();
        for ( int i = 0; i < partInfoIds.Length; i++ ) {
            configuration.Models[i] = gameInfo.GetRobotPartInfoDTOById(partInfoIds[i]).AssetIdentifier;
        }
        configuration.CircuitBoardID = CircuitBoardInfoID;
        return configuration;
    }
}
