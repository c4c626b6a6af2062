/*
 * Holds one dance result. ToString joins a fixed prefix with the four numbers in declared order,
 * with no separators.
 */
using UnityEngine;

public class DanceResultDTO
{
    public int DanceID;
    public int Difficulty;
    public int Score;
    public int SelectedRobot;
    
    
    /// <summary>
    /// For example, dance 3, difficulty 1, score 500 and robot 2 append "315002" after the prefix.
    /// </summary>
    public override string ToString()
    {
        string value = string.Empty;
        value += "<dance-result-hash-salt>";
        value += DanceID;
        value += Difficulty;
        value += Score;
        value += SelectedRobot;
        
        return value;
    }


}
