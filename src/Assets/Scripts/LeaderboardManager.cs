/*
 * Keeps a high-score table of score, character and name records in a comma-separated file under
 * the streaming assets folder. Start loads the file, and each added score rewrites the whole file.
 * Both loading and adding sort ascending by score and then reverse, so the list stays highest
 * first. Awake publishes the instance through the static Self property before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LeaderboardManager : MonoBehaviour {

	private static LeaderboardManager _self;

	public class PlayerScore : System.IComparable<PlayerScore> {
		public int 		score;
		public string 	character;
		public string 	name;

		public PlayerScore( string name, string character, int score ) {
			this.name = name;
			this.character = character;
			this.score = score;
		}

		public PlayerScore( string line ) {
			// Expects score,character,name, the layout ToString writes; for example
			// "120,hero,player" gives score 120, character hero and name player.
			score = int.Parse( line.Split(',')[0] );
			character = line.Split(',')[1];
			name = line.Split(',')[2];
		}

		public override string ToString() {
			return score.ToString() + "," + character + "," + name;
		}
		
		/// <summary>
		/// Orders by score only; List.Sort is unstable, so equal scores keep no set order.
		/// </summary>
		public int CompareTo( PlayerScore obj ) {
			return score.CompareTo( obj.score );
		}
	}

	public string 			file = "leaderboard.csv";

	public List<PlayerScore>	scores = new List<PlayerScore>();

	public static LeaderboardManager Self {
		get {
			return _self;
		}
	}

	// Use this for initialization
	void Awake () {
		_self = this;
	}

	// Use this for initialization
	void Start () {
		loadFromFile();
	}

	void loadFromFile() {
		if ( File.Exists( Application.streamingAssetsPath + "/" + file ) ) {
			string content = File.ReadAllText( Application.streamingAssetsPath + "/" + file );
			// Carriage returns are stripped so CRLF files split cleanly; the empty entry after a
			// trailing newline is skipped below.
			string[] lines = content.Replace( "\r", string.Empty ).Split( '\n' );
			
			foreach( string line in lines ) {
				if ( line != string.Empty ) {
					scores.Add( new PlayerScore( line ) );
				}
			}
			
			scores.Sort();
			scores.Reverse();
		}
	}

	public void addScore( string name, string character, int score ) {
		scores.Add( new PlayerScore( name, character, score ) );
		scores.Sort();
		scores.Reverse();
		save();
	}

	void save() {
		StreamWriter sw = new StreamWriter( Application.streamingAssetsPath + "/" + file );
		foreach( PlayerScore ps in scores ) {
			sw.WriteLine( ps.ToString() );
		}
		sw.Close();
	}
}
