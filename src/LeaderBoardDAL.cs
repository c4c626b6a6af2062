/*
 * Leaderboard requests: friend song scores, paged worldwide cumulative and per-song highscores,
 * and a per-song overview. Each real request goes through ServerCall.ExecuteAuthedCall with the
 * stored login token, runs in parallel and reports to the caller's callback. When
 * EditorDanceCheats.UseFriendScoresCheat is set, GetFriendSongScores skips the server. It builds
 * five made-up friends, serializes them to JSON and hands the callback a successful Result.
 */
using System.Collections;
using UnityEngine;

public class LeaderBoardDAL {

	public static void GetFriendSongScores( ServerCall.CompleteCallback callback ) {
		var url = "Leaderboard/GetFriendSongScores";
		
		//since we cannot get friends list from facebook if editor, we will use these fake scores
		//use this if you want to use these scores, instead of some random friends from facebook
		if ( EditorDanceCheats.UseFriendScoresCheat ) {
			// The fake list is rebuilt on every call. None of the fake friends sets FriendId,
			// FacebookID or Level, so those stay null or 0.
			FriendScoreListDTO  scoreList = new FriendScoreListDTO();
			scoreList.friendScoreDTOs = new System.Collections.Generic.List<FriendScoreDTO>() {
	            new FriendScoreDTO()
	            {
	                Name = "Player Alpha",
	                DanceScoresList = new System.Collections.Generic.List<DanceHighScores>()
	                {
	                    new DanceHighScores{
                            // Scores left out of an initializer stay 0. Player Alpha's song 3, for
                            // example, sets only a normal score, so its easy and hard scores are
                            // 0.
                            SongID = 1,
                            EasyHighScore = 12341,
                            NormalHighScore = 3412,
                            HardHighScore = 75134
                        },
	                    new DanceHighScores{ 
                            SongID = 2, 
                            EasyHighScore = 5130, 
                            NormalHighScore = 61348, 
                            HardHighScore = 531234 
                        },
	                    new DanceHighScores{
                            SongID = 3,
                            NormalHighScore = 20,
                        }
	                }
	            },
	            new FriendScoreDTO()
	            {
	                Name = "Player Bravo",
	                DanceScoresList = new System.Collections.Generic.List<DanceHighScores>()
	                {
	                    new DanceHighScores{
                            // Player Bravo has no hard score on song 1 and no normal score on song
                            // 2, so both stay 0.
                            SongID = 1,
                            EasyHighScore = 92345,
                            NormalHighScore = 5236
                        },
	                    new DanceHighScores{
                            SongID = 2,
                            EasyHighScore = 10023, 
                            HardHighScore = 63453
                        },
	                    new DanceHighScores{
                            SongID = 3,
                            EasyHighScore = 53543,
                            HardHighScore = 24266
                        }
	                }
	            },
	            new FriendScoreDTO()
	            {
	                Name = "Player Charlie",
	                DanceScoresList = new System.Collections.Generic.List<DanceHighScores>()
	                {
	                    new DanceHighScores { 
                            // Player Charlie has no easy score on songs 1 and 2, leaving those at
                            // 0.
                            SongID = 1,
                            NormalHighScore = 13466,
                            HardHighScore = 12341
                        },
	                    new DanceHighScores {
                            SongID = 2,
                            NormalHighScore = 12341,
                            HardHighScore = 53123
                        },
	                    new DanceHighScores  {
                            SongID = 3,
                            EasyHighScore = 452340,
                            NormalHighScore = 2500,
                            HardHighScore = 4120
                        }
	                }
	            },
	            new FriendScoreDTO()
	            {
	                Name = "Player Delta",
	                DanceScoresList = new System.Collections.Generic.List<DanceHighScores>()
	                {
	                    new DanceHighScores { 
                            // Player Delta uses the same 1, 2 and 3 scores on every song, giving
                            // identical rows for all three songs.
                            SongID = 1,
                            EasyHighScore = 1,
                            NormalHighScore = 2,
                            HardHighScore = 3
                        },
	                    new DanceHighScores { 
                            SongID = 2, 
                            EasyHighScore = 1, 
                            NormalHighScore = 2,
                            HardHighScore = 3 
                        },
	                    new DanceHighScores { 
                            SongID = 3, 
                            EasyHighScore = 1, 
                            NormalHighScore = 2, 
                            HardHighScore = 3 
                        }
	                }
	            },
	            new FriendScoreDTO()
	            {
	                Name = "Player Echo",
	                DanceScoresList = new System.Collections.Generic.List<DanceHighScores>()
	                {
	                    new DanceHighScores { 
                            // Player Echo repeats 10, 20 and 30 on every song in the same way.
                            SongID = 1, 
                            EasyHighScore = 10, 
                            NormalHighScore = 20,
                            HardHighScore = 30 
                        },
	                    new DanceHighScores { 
                            SongID = 2, 
                            EasyHighScore = 10, 
                            NormalHighScore = 20, 
                            HardHighScore = 30 
                        },
	                    new DanceHighScores { 
                            SongID = 3, 
                            EasyHighScore = 10, 
                            NormalHighScore = 20, 
                            HardHighScore = 30 
                        }
	                }
	            }
	        };

			// The callback receives JSON text in JSONData rather than the object itself, so it
			// reads the fake list through the same JSON parsing it uses for a server reply.
			var json = JsonUtil.ToJson( scoreList );

			// Only Success and JSONData are set on the Result; any other fields keep their
			// defaults.
			var result = new Result {
				Success = true,
				JSONData = json
			};

			// The callback runs synchronously here, before GetFriendSongScores returns, so callers
			// must be ready for it to fire during the call.
			callback( result );

		} else {

			// Without a Facebook login the request still carries a table, just an empty one rather
			// than null.
			var parameters = new Hashtable();

            if ( FB.IsLoggedIn ) {
                parameters.Add( "fbAccessToken", FB.AccessToken );
			}

			ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
										  url,
                                          callback,
                                          parameters,
                                          actionInParallel: true );
		}
	}


    /// <summary>
    /// Gets the cumulative high scores.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public static void GetWorldwideCumulativeHighscores( int pageIndex, int pageSize,  ServerCall.CompleteCallback callback ) {
		var url = "Leaderboard/GetUserWorldwideCumulativeHighscores";

		var parameters = new Hashtable();

        // pageIndex and pageSize are passed as given, with no range check here.
        parameters.Add( "pageIndex", pageIndex );
        parameters.Add( "pageSize", pageSize);

		ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
									  url,
                                      callback,
                                      parameters,
                                      actionInParallel: true );
	}
    
    /// <summary>
    /// Gets the song highscores for a specific song and difficulty.
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// <param name="songId">Song identifier.</param>
    /// <param name="difficulty">Difficulty.</param>
    public static void GetWorldwideSongHighscores( int pageIndex, int pageSize, int songId, int difficulty, ServerCall.CompleteCallback callback ) 
    {
        // Uses the same paging parameters as the cumulative query, plus song and difficulty
        // filters.
        var url = "Leaderboard/GetUserWorldwideSongHighscores";

        var parameters = new Hashtable();

        parameters.Add( "pageIndex", pageIndex );
        parameters.Add( "pageSize", pageSize );
        // songId and difficulty are plain ints here, unlike DanceDAL.StartDance, which casts a
        // Dance.Difficulty enum.
        parameters.Add( "songId", songId);
        parameters.Add( "difficulty", difficulty);

        ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
                                    url,
                                      callback,
                                      parameters,
                                      actionInParallel: true );
    }
    
    /// <summary>
    /// Gets the worldwide song overview highscores.
    /// This method returns for every song and every difficulty
    /// the top player and corresponding score.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public static void GetWorldwideSongOverviewHighscores( ServerCall.CompleteCallback callback )
    {
        // No parameters are sent; null is passed instead of an empty table.
        var url = "Leaderboard/GetWorldwideSongOverviewHighscores";

        ServerCall.ExecuteAuthedCall( Singleton<GameParameters>.Instance.loginToken,
                                    url,
                                      callback,
                                      null,
                                      actionInParallel: true );
    }		

}
