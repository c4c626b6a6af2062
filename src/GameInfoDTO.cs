/*
 * Holds the game configuration lists (dances, robot parts, ranks, shop items, gacha pools and
 * more) plus lookup helpers over them. Each collection is created empty, so on empty data the
 * lookups return null or -1; GetRandomRobotPart is the exception and throws. The lookups scan
 * their list linearly and return the stored instances themselves rather than copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// This class holds a lot of data related to the game (Configuration Data). 
/// Mostly data which is managed by the game team and would possibly change over time. 
/// <remarks>All Lists here are from class types (That will change over time), do NOT re-use these classes elsewhere. 
///   ONLY GET data from here.</remarks>
/// </summary>
[Serializable]
public class GameInfoDTO {
    public int BattleLoseSoftCurrency;
    public int RobotConfigurationSlot2Cost;
    public int RobotConfigurationSlot3Cost;
    //STORE BANNERS
    public string StoreGachaAdvertImageURL = string.Empty;
    public string StoreItemsAdvertImageURL = string.Empty;
    public string StoreJunkyardAdvertImageURL = string.Empty;
    public string StoreGachaAdvertText = string.Empty;
    public string StoreItemsAdvertText = string.Empty;
    public string StoreJunkyardAdvertText = string.Empty;

    public List<CircuitBoardInfoDTO> CircuitBoards = new List<CircuitBoardInfoDTO>();

    public List<ShopItemInfoDTO> ShopItems = new List<ShopItemInfoDTO>();

    public List<EventInfoDTO> Events = new List<EventInfoDTO>();

    public List<EventRewardInfoDTO> EventRewards = new List<EventRewardInfoDTO>();

    public List<GachaPoolInfoDTO> GachaPools = new List<GachaPoolInfoDTO>();

    public List<UserRankInfoDTO> UserRanks = new List<UserRankInfoDTO>();

    public List<RobotPartInfoDTO> RobotParts = new List<RobotPartInfoDTO>();

    public List<RobotSetInfoDTO> RobotSets = new List<RobotSetInfoDTO>();

    public List<DanceInfoDTO> Dances = new List<DanceInfoDTO>();

    public List<AssetBundlesInfoDTO> AssetBundles = new List<AssetBundlesInfoDTO>();

    public List<FreestyleAnimationLevelsDTO> FreestyleAnimationLevels =
        new List<FreestyleAnimationLevelsDTO>();

    public List<PrizeItemInfoDTO> PrizeItems = new List<PrizeItemInfoDTO>();

    public List<MessagesInfoDTO> Messages = new List<MessagesInfoDTO>();

    /// <summary>
    /// Maps an experience rate name to a table keyed by the level as a string, such as "5".
    /// GetTotalExperienceRequiredForRobotPart returns that table's int value.
    /// </summary>
    public Dictionary<string,Dictionary<string,int>> RobotPartLevelRate = new Dictionary<string,Dictionary<string,int>>();



    /// <summary>
    /// Returns the first part with a matching ID, or null; later duplicates are never reached.
    /// </summary>
    public RobotPartInfoDTO GetRobotPartInfoDTOById( int partInfoId ) {
        foreach ( RobotPartInfoDTO robotPart in RobotParts ) {
            if ( robotPart.ID == partInfoId ) {
                return robotPart;
            }
        }

        return null;
    }



    /// <summary>
    /// String IDs are compared by value with ==, so case matters, and a null id matches a board
    /// whose ID is still null.
    /// </summary>
    public CircuitBoardInfoDTO GetCircuitBoardInfoDTOById( string circuitboardId ) {
        foreach ( CircuitBoardInfoDTO circuitBoard in CircuitBoards ) {
            if ( circuitBoard.ID == circuitboardId ) {
                return circuitBoard;
            }
        }

        return null;
    }



    /// <summary>
    /// Picks the rank with the largest Rank that is not above level. With ranks 1, 5 and 10, level
    /// 7 gives 5 and level 0 gives null. When Rank values are equal, the first one listed wins.
    /// </summary>
    public UserRankInfoDTO GetRankForLevel( int level ) {
        UserRankInfoDTO result = null;

        foreach ( UserRankInfoDTO userRank in UserRanks ) {
            if ( userRank.Rank <= level ) {
                if ( result == null ) {
                    result = userRank;
                }
                else if ( result.Rank < userRank.Rank ) {
                    result = userRank;
                }
            }
        }

        return result;
    }



    /// <summary>
    /// Applies the same selection to RequiredXP. With thresholds 0, 100 and 250, an experience of
    /// 180 gives the 100 entry, and a value below every threshold gives null.
    /// </summary>
    public UserRankInfoDTO GetRankAtExperienceLevel( int experienceLevel ) {
        UserRankInfoDTO result = null;
        foreach ( UserRankInfoDTO userRank in UserRanks ) {
            if ( userRank.RequiredXP <= experienceLevel ) {
                if ( result == null ) {
                    result = userRank;
                }
                else if ( result.RequiredXP < userRank.RequiredXP ) {
                    result = userRank;
                }
            }
        }

        return result;
    }



    public int GetRandomRobotPart( string type ) {
        // Random.Range with int bounds excludes the upper bound, so every index from 0 to Count-1
        // can be chosen. With no parts of the type, Count is 0, the index is 0 and the indexing
        // below throws.
        var parts = RobotParts.FindAll(rp => rp.Type == type).ToList();
        var randomIndex = UnityEngine.Random.Range(0,parts.Count);

        return parts[ randomIndex ].ID;
    }

    public int GetTotalExperienceRequiredForRobotPart( string experienceRate, int level ) {
        Dictionary<string, int> levelExpDictionary = null;
        
        // An unknown rate yields -1. A known rate that lacks the level throws KeyNotFoundException
        // at the lookup below.
        if (!RobotPartLevelRate.TryGetValue( experienceRate, out levelExpDictionary ))
              return -1;
        
        // The inner table is keyed by string, so level 12 is looked up as "12".
        return levelExpDictionary[level.ToString()];
    }

    /// <summary>
    /// Returns the level whose numeric ID equals depth + 1, so depth 0 finds ID "1". If nothing
    /// matches after the full scan, it falls back to the lowest numeric ID, or to null on an empty
    /// list. Every ID reached must parse as an integer or int.Parse throws.
    /// </summary>
    public FreestyleAnimationLevelsDTO GetFreestyleAnimationForDepth( int depth ) {
        FreestyleAnimationLevelsDTO retValue = null;

        foreach ( FreestyleAnimationLevelsDTO level in FreestyleAnimationLevels ) {
            // Tracks the lowest ID seen so far, which only matters when the loop ends without a
            // match.
            if ( retValue == null || int.Parse(level.ID) < int.Parse(retValue.ID) ) {
                retValue = level;
            }

            if ( int.Parse(level.ID) - 1 == depth ) {
                return level;
            }
        }

       
        return retValue;
    }
}
