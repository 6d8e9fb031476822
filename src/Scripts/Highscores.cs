/*
 * Keeps a local XML buffer of the best score per track and user, sends unsent scores to a remote
 * score service, and fetches ranks and rank ranges from it. Reads and submissions are coroutines
 * that wait on WWW requests and report back to HighscoreScreen. SaveScore writes the buffer first
 * and then starts a submission pass, and a flag makes overlapping passes run one after another. A
 * buffered score's Submitted attribute turns true only after the service replies with ACK.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;

namespace AssemblyCSharp{

[System.Serializable]
	public struct HighscoreEntry{
	static string ToStringRepresentation = "Name: {0}; Score: {1}; Rank: {2}";
	public string Name { get; private set; }
	public int Score { get; private set; }
	public int Rank { get; private set; }

	/// <summary>
	/// Chaining to this() lets the auto-property setters run inside a struct constructor.
	/// </summary>
	public HighscoreEntry(string name, int score, int rank) : this() {
		Name = name;
		Score = score;
		Rank = rank;
	}


	public override string ToString ()
	{
			return string.Format(ToStringRepresentation, Name, Score, Rank );
	}
	}

	public class Highscores : Indestructible<Highscores>{
		static string HighscoreServer = "http://highscores.example/InfiniteVelocity/";
		static string RankScript = "GetRank.php?DeviceID={0}&Track={1}";
		static string SubmitScript = "SubmitScore.php?Username={0}&Score={1}&DeviceID={2}&Track={3}";
		static string RangeScript = "GetRankRange.php?From={0}&To={1}&Track={2}";
        string ID;
		string XMLPath;
		bool submitting;

		/// <summary>
		/// A duplicate instance removes itself first; the kept one records the device ID and buffer
		/// path and creates the buffer file if it is missing.
		/// </summary>
		void Awake()
		{
			if (Instance != this) {
				Destroy(this);
				return;
			}
				ID = SystemInfo.deviceUniqueIdentifier;
				XMLPath = Application.persistentDataPath + "/Highscores.xml";
				if (!File.Exists(XMLPath))
					CreateHighscoreFile ();
				
				XmlDocument doc = new XmlDocument();
				doc.Load(XMLPath);
        }
		
		public IEnumerator GetRank(string track){			
						int rank = -1;
						// Both parts are URL-escaped, and null becomes an empty string before
						// going into the query.
						string URL = string.Format (HighscoreServer + RankScript, WWW.EscapeURL(ID ?? ""), WWW.EscapeURL(track ?? "") );
						WWW WebDocument = new WWW (URL);
						yield return WebDocument;
						// A failed request or an empty reply leaves rank at -1, and so does a
						// reply containing NAK. Any other text must be a plain integer, otherwise
						// int.Parse throws and the screen is not updated.
						if (string.IsNullOrEmpty(WebDocument.error) && !string.IsNullOrEmpty(WebDocument.text)){	
								if(WebDocument.text.Contains("NAK"))
								{
										rank = -1;
								}
								else
								{
										rank = int.Parse(WebDocument.text);
								}
						}
						HighscoreScreen.Singleton.UpdateOwnRank(rank);
		}

		/// <summary>
		///  This function gets the highscores of the track from the firstEntry to the lastEntry. After it's done, it calls the receiveRankings method of the requestingScreen. The number of highscores does not matter.
		/// </summary>
		/// <returns>The rankings.</returns>
		public IEnumerator GetRankings(string track, int firstEntry, int lastEntry, HighscoreScreen requestingScreen) {
			if (lastEntry < firstEntry)
					throw new System.ArgumentOutOfRangeException ();
			// One slot per requested rank: firstEntry 1 and lastEntry 11 give ten slots, and equal
			// bounds give an empty array.
			HighscoreEntry[] result = new HighscoreEntry[(lastEntry - firstEntry)];
			string URL = string.Format (HighscoreServer + RangeScript, firstEntry, lastEntry, WWW.EscapeURL(track ?? "") );
			WWW WebDocument = new WWW (URL);
			yield return WebDocument;
			if (string.IsNullOrEmpty(WebDocument.error) && !string.IsNullOrEmpty(WebDocument.text)){
				try{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(WebDocument.text);
					XmlNode node = doc.FirstChild.NextSibling.FirstChild;
					XmlNodeList highscoreEntries = doc.GetElementsByTagName("Entry");
					
					// Slots the reply does not fill are padded with a "None" entry at rank 99999,
					// so a successful reply always yields result.Length entries.
					for (int i = 0; i < result.Length; i++) {
						if (i < highscoreEntries.Count){
							XmlNode entryNode = highscoreEntries[i];
							XmlNode name = entryNode.SelectSingleNode("username");
							XmlNode score = entryNode.SelectSingleNode("score");            
							XmlNode rank = entryNode.SelectSingleNode("rank");
							
							// Each Entry element needs username, score and rank children; a
							// missing child or a non-numeric value throws, and the whole result
							// becomes null.
							result[i] = new HighscoreEntry(name.InnerText,int.Parse(score.InnerText),int.Parse(rank.InnerText));
						}
						else{
								result [i] = new HighscoreEntry("None", 1, 99999);
						}
					}
				}
				catch(System.Exception e){
						Debug.Log (e.ToString ());
						result = null;
				}
			}
			else
			{
					Debug.Log ("Result set to null");
					result = null;
			} 
			// The screen receives null for any network or parse failure.
			requestingScreen.receiveRankings (result);
		}

		/// <summary>
		/// Writing to the file before sending means the score survives a failed request and is
		/// resent by a later pass.
		/// </summary>
		public void SaveScore(string username, string track, int score) {
			SaveScoreToOfflineBuffer (username, track, score);
			StartCoroutine (SubmitScoresFromBuffer());
		}
		/// <summary>
		/// Saves the score to the offline buffer.
		/// </summary>
		/// <param name="username">Username.</param>
		/// <param name="track">Track.</param>
		/// <param name="score">Score.</param>
		void SaveScoreToOfflineBuffer(string username, string track, int score) {
			XmlDocument doc = new XmlDocument();
			doc.Load(XMLPath);
			XmlElement highscoreFile = doc.DocumentElement;
			// The layout is Highscores/<track>/<encoded username>, with the score as text and a
			// Submitted attribute. The username is encoded so that any characters form a valid
			// element name.
			XmlNode trackNode = doc.SelectSingleNode ("Highscores/" + track);
			if (trackNode == null) {
				trackNode = doc.CreateElement (track);
				highscoreFile.AppendChild (trackNode);
			}
			XmlNode user = doc.SelectSingleNode ("Highscores/" + track + "/" + XmlConvert.EncodeLocalName(username));
			if (user == null) {
				user = doc.CreateElement (XmlConvert.EncodeLocalName(username));
				user.InnerText=score.ToString();
				XmlAttribute submittedAttribute = doc.CreateAttribute("Submitted");
				submittedAttribute.Value="false";
				user.Attributes.Append (submittedAttribute);
				trackNode.AppendChild (user);
			}
			// Only a higher score replaces the stored one and marks it unsent again: a stored 500
			// stays when 300 arrives and becomes 800 when 800 arrives. A freshly created entry
			// already equals score, so nothing changes here.
			if(int.Parse(user.InnerText)<score)
			{
				user.InnerText = score.ToString();
				// Relies on Submitted being the entry's first attribute, as created above.
				user.Attributes[0].Value="false";
			}
			
			doc.Save (XMLPath);
		}
		/// <summary>
		/// Creates the highscore file.
		/// </summary>
		void CreateHighscoreFile()
		{
			XmlDocument doc = new XmlDocument();
			//Create the xml declaration section
			doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "utf-8", null),doc.DocumentElement );
			//Create the root element
			doc.AppendChild(doc.CreateElement("Highscores"));
				doc.Save(XMLPath);			
		}
        /// <summary>
        /// Submits all highscores from the local xml document. This is used after connectivity is restored after an outage.
        /// </summary>
        /// <returns></returns>
		public IEnumerator SubmitScoresFromBuffer(){
			// Waits one frame at a time while another pass runs, so two passes never send and save
			// at the same time.
			while (submitting)
				yield return null;
			submitting = true;
			if (File.Exists (XMLPath)) {
				XmlDocument doc = new XmlDocument ();
				doc.Load (XMLPath);
				XmlElement highscoreFile = doc.DocumentElement;
				foreach (XmlNode track in highscoreFile.ChildNodes) {
					foreach (XmlNode user in track.ChildNodes) {
						if(user.Attributes[0].Value == "false"){
							string URL = string.Format (HighscoreServer + SubmitScript, WWW.EscapeURL(XmlConvert.DecodeName(user.Name)), WWW.EscapeURL(user.InnerText), WWW.EscapeURL(ID ?? ""), WWW.EscapeURL(track.Name) );
							WWW WebDocument = new WWW (URL);
							yield return WebDocument;
							// Only a reply containing ACK counts; anything else leaves the entry
							// for the next pass.
							if (string.IsNullOrEmpty(WebDocument.error) && !string.IsNullOrEmpty(WebDocument.text) && WebDocument.text.Contains("ACK")){
								user.Attributes[0].Value = "true";
							}
						}
					}
				}
				// Scores buffered while these were sent stay: only the sent ones are marked in the file as it is now.
				XmlDocument current = new XmlDocument ();
				current.Load (XMLPath);
				foreach (XmlNode user in doc.SelectNodes ("Highscores/*/*[@Submitted='true']")) {
					XmlNode kept = current.SelectSingleNode ("Highscores/" + user.ParentNode.Name + "/" + user.Name);
					// For example, if 800 was sent while a new 900 was buffered, the texts differ
					// and the 900 stays unsent.
					if (kept.InnerText == user.InnerText)
						kept.Attributes[0].Value = "true";
				}
				current.Save (XMLPath);
			}
			submitting = false;
		}
       
	}
}
