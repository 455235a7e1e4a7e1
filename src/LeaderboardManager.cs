/*
 * Fills a scrolling leaderboard from server responses. Each load method clears the rows under
 * Content, shows the loading indicator and asks Api for one board. Its callback hides the
 * indicator, parses the JSON, sizes Content to fit the rows, creates one row per list entry and
 * fills the player's own row. The Facebook board first needs a login and a friends list, which it
 * sends as one comma-joined string. The player can save a name for their own row through
 * ownSaveButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class LeaderboardManager : MonoBehaviour
{
	/// <summary>
	/// The first instance to Awake is kept here, and any later one destroys its own GameObject.
	/// </summary>
	public static LeaderboardManager instance;
	/// <summary>
	/// Parent of all row items; each load callback sets its height from the number of rows.
	/// </summary>
	public GameObject Content;
	public GameObject item;
	public GameObject loading;


	public GameObject ownItem;
	/// <summary>
	/// addLeaderBoardItem picks index 0 to 3 at random, so at least four sprites are needed.
	/// </summary>
	public Sprite[] avatars;

	void Awake()
	{
		Application.targetFrameRate = 60;
		if (instance == null)
			instance = this;
		else if (instance != this)
			Destroy(gameObject);
	}
	// Use this for initialization
	public void Start () {
		// Asks SocialAPI to show its leaderboard for Settings.gameMode, then fills the list with
		// the endless board.
		SocialAPI.instance.showLeaderBoard(Settings.gameMode);
		loadEndlessScores();
	}

	public void loadEndlessScores(){
		// Old rows are removed before the request, so an error or empty response leaves the list
		// empty. Unity runs Destroy at the end of the frame, not at once.
		foreach (Transform child in Content.transform) {
			Destroy(child.gameObject);
		}
		loading.SetActive(true);
		Api.instance.endlessLeaderBoard("0", delegate (string result) {
			// The indicator is hidden first, so it also goes away on the early returns below.
			loading.SetActive(false);
			JSONNode data = JSON.Parse(result);
			if(data["success"].AsInt == 0){
				//there is an error
				return;
			}

			if(data["data"]["list"].Count == 0){
				//no scores found on api
				return;
			}

			// Each row takes 270 units, with 1100 as the minimum: 3 rows give 810, so the height
			// stays 1100; 5 rows give 1350.
			int height = 1100;
			if(270 * data["data"]["list"].Count > height){
				height = 270 * data["data"]["list"].Count ;
			}
			// Only the height changes; the width is kept.
			Content.GetComponent<RectTransform>().sizeDelta = new Vector2(Content.GetComponent<RectTransform>().sizeDelta.x, height);

			// Rows are added in response order, which becomes their sibling order under Content.
			for (int i = 0; i < data["data"]["list"].Count; i++)
			{
				JSONNode scoreItem = data["data"]["list"][i];
				int rank = scoreItem["rank"].AsInt;
				string name = scoreItem["name"].Value;
				int score = scoreItem["score"].AsInt;

				addLeaderBoardItem(rank, name, score);
			}


			// The player's own entry goes into the separate ownItem row, not the list.
			JSONNode own = data["data"]["own"];
			if (own != null) {
				int rank = own ["rank"].AsInt;
				string name = own ["name"].Value;
				int score = own ["score"].AsInt;
				setOwnItem (rank, name, score);
			}


		});

	}


	/// <summary>
	/// Same steps as loadEndlessScores, but against the make-fifteen board.
	/// </summary>
	public void loadMakeFifteenScores(){
		foreach (Transform child in Content.transform) {
			Destroy(child.gameObject);
		}
		loading.SetActive(true);

		Api.instance.makeFifteenLeaderBoard("0", delegate (string result) {
			loading.SetActive(false);
			JSONNode data = JSON.Parse(result);
			if(data["success"].AsInt == 0){
				//there is an error
				return;
			}

			if(data["data"]["list"].Count == 0){
				//no scores found on api
				return;
			}

			int height = 1100;
			if(270 * data["data"]["list"].Count > height){
				height = 270 * data["data"]["list"].Count ;
			}
			Content.GetComponent<RectTransform>().sizeDelta = new Vector2(Content.GetComponent<RectTransform>().sizeDelta.x, height);

			for (int i = 0; i < data["data"]["list"].Count; i++)
			{
				JSONNode scoreItem = data["data"]["list"][i];
				int rank = scoreItem["rank"].AsInt;
				string name = scoreItem["name"].Value;
				int score = scoreItem["score"].AsInt;

				addLeaderBoardItem(rank, name, score);
			}

			JSONNode own = data["data"]["own"];
			if (own != null) {
				int rank = own ["rank"].AsInt;
				string name = own ["name"].Value;
				int score = own ["score"].AsInt;
				setOwnItem (rank, name, score);
			}


		});

	}


	/// <summary>
	/// Same steps as loadEndlessScores, but against the bonus-fifteen board.
	/// </summary>
	public void loadBonusFifteenScores(){
		foreach (Transform child in Content.transform) {
			Destroy(child.gameObject);
		}
		loading.SetActive(true);

		Api.instance.bonusFifteenLeaderBoard("0", delegate (string result) {
			loading.SetActive(false);
			JSONNode data = JSON.Parse(result);
			if(data["success"].AsInt == 0){
				//there is an error
				return;
			}

			if(data["data"]["list"].Count == 0){
				//no scores found on api
				return;
			}

			int height = 1100;
			if(270 * data["data"]["list"].Count > height){
				height = 270 * data["data"]["list"].Count ;
			}
			Content.GetComponent<RectTransform>().sizeDelta = new Vector2(Content.GetComponent<RectTransform>().sizeDelta.x, height);

			for (int i = 0; i < data["data"]["list"].Count; i++)
			{
				JSONNode scoreItem = data["data"]["list"][i];
				int rank = scoreItem["rank"].AsInt;
				string name = scoreItem["name"].Value;
				int score = scoreItem["score"].AsInt;

				addLeaderBoardItem(rank, name, score);
			}


			JSONNode own = data["data"]["own"];
			if (own != null) {
				int rank = own ["rank"].AsInt;
				string name = own ["name"].Value;
				int score = own ["score"].AsInt;
				setOwnItem (rank, name, score);
			}


		});

	}


	/// <summary>
	/// When the player is logged in, it fetches friends at once. Otherwise it logs in first,
	/// updates the user detail, then fetches friends. Friend IDs are joined with commas, so
	/// ["a","b"] becomes "a,b".
	/// </summary>
	public void checkAndLoadFacebookScores(){
		if(FacebookManager.instance.isLoggedIn()){
			FacebookManager.instance.getFriendsList(delegate(List<string> list){
				if(list == null){
					Message.instance.Show(Lang.instance.getKey("facebook_no_friends"), MessageType.Info);
				}
				else{
					loadFacebookScores(String.Join(",", list.ToArray()));
				}
			});
		}
		else{
			FacebookManager.instance.FacebookLogin(delegate(bool success){
				if(success){
					//if facebook logged in, update userdetail
					FacebookManager.instance.UpdateUserDetail();
					FacebookManager.instance.getFriendsList(delegate(List<string> list){
						if(list == null || list.Count == 0){
							Message.instance.Show(Lang.instance.getKey("facebook_no_friends"), MessageType.Info);
						}
						else{
							loadFacebookScores(String.Join(",", list.ToArray()));
						}
					});
				}
				else{
					// A failed login shows a message and loads no scores.
					Message.instance.Show(Lang.instance.getKey("facebook_login_error"), MessageType.Info);
				}

			});
		}
	}

	/// <summary>
	/// Unlike the other boards, an empty list here shows the no-friends message.
	/// </summary>
	public void loadFacebookScores(string friends){
		foreach (Transform child in Content.transform) {
			Destroy(child.gameObject);
		}
		loading.SetActive(true);

		Api.instance.facebookLeaderBoard("0", friends, delegate (string result) {
			loading.SetActive(false);
			JSONNode data = JSON.Parse(result);
			if(data["success"].AsInt == 0){
				//there is an error
				return;
			}

			// An empty list returns before resizing or adding rows, so the cleared list stays
			// empty.
			if(data["data"]["list"].Count == 0){
				//no scores found on api
				Message.instance.Show(Lang.instance.getKey("facebook_no_friends"), MessageType.Info);
				return;
			}

			int height = 1100;
			if(270 * data["data"]["list"].Count > height){
				height = 270 * data["data"]["list"].Count ;
			}
			Content.GetComponent<RectTransform>().sizeDelta = new Vector2(Content.GetComponent<RectTransform>().sizeDelta.x, height);

			for (int i = 0; i < data["data"]["list"].Count; i++)
			{
				JSONNode scoreItem = data["data"]["list"][i];
				int rank = scoreItem["rank"].AsInt;
				string name = scoreItem["name"].Value;
				int score = scoreItem["score"].AsInt;

				addLeaderBoardItem(rank, name, score);
			}

			JSONNode own = data["data"]["own"];
			if (own != null) {
				int rank = own ["rank"].AsInt;
				string name = own ["name"].Value;
				int score = own ["score"].AsInt;
				setOwnItem (rank, name, score);
			}

		});
	}

	/// <summary>
	/// An empty page string is turned into "0". There is no empty-list check here: with zero
	/// entries the height stays 1100, no rows are added, and the own row is still filled.
	/// </summary>
	public void loadClassicScores(string page = "0"){
		if(page == string.Empty)
			page = "0";

		loading.SetActive (true);
		foreach (Transform child in Content.transform) {
			Destroy(child.gameObject);
		}
		Api.instance.classicLeaderBoard(page, delegate (string result) {
			loading.SetActive(false);
			JSONNode data = JSON.Parse(result);
			if(data["success"].AsInt == 0){
				//there is an error
				return;
			}

			int height = 1100;
			if(270 * data["data"]["list"].Count > height){
				height = 270 * data["data"]["list"].Count ;
			}
			Content.GetComponent<RectTransform>().sizeDelta = new Vector2(Content.GetComponent<RectTransform>().sizeDelta.x, height);

			for (int i = 0; i < data["data"]["list"].Count; i++)
			{
				JSONNode scoreItem = data["data"]["list"][i];
				int rank = scoreItem["rank"].AsInt;
				string name = scoreItem["name"].Value;
				int score = scoreItem["score"].AsInt;

				addLeaderBoardItem(rank, name, score);
			}

			JSONNode own = data["data"]["own"];
			if (own != null) {
				int rank = own ["rank"].AsInt;
				string name = own ["name"].Value;
				int score = own ["score"].AsInt;
				setOwnItem (rank, name, score);
			}

		});
	}




	/// <summary>
	/// Copies the item template, names the copy "item_" plus its rank, and fills in its score,
	/// name, rank and a random avatar. Score uses the "n0" format, with group separators for the
	/// current culture, so 12345 shows as "12,345" in en-US.
	/// </summary>
	void addLeaderBoardItem(int rank, string name, int score){
		GameObject go = Instantiate(item);
		go.name = "item_" + rank.ToString();
		go.transform.FindChild("score").GetComponent<Text>().text = score.ToString("n0");
		go.transform.FindChild("name").GetComponent<Text>().text = name;
		go.transform.FindChild("rank/text").GetComponent<Text>().text = "#" + rank.ToString();
		go.transform.FindChild("avatar").GetComponent<Image>().sprite = avatars[UnityEngine.Random.Range(0, 4)];
		// Passing false keeps the template's local layout instead of its world position under
		// Content.
		go.transform.SetParent (Content.transform, false);
	}

	/// <summary>
	/// Any exception, such as one from a missing child, is caught and silently ends the update.
	/// Fields set before it keep their new values.
	/// </summary>
	void setOwnItem(int rank, string name, int score){
		try{
			// A scene without an own row skips this part entirely.
			if(ownItem == null)
				return;

			ownItem.transform.FindChild("score").GetComponent<Text>().text = score.ToString("n0");
			// After the name was saved the input is gone and the name label holds it.
			if(ownItem.transform.FindChild("name_input") != null)
				ownItem.transform.FindChild("name_input").GetComponent<InputField>().text = name;
			ownItem.transform.FindChild("rank/text").GetComponent<Text>().text = "#" + rank.ToString();
		}
		catch(Exception){
		}
	}

	/// <summary>
	/// Sends the typed name to Api. Only on success does it copy the name to the label and destroy
	/// both the input and the save button, so the name can be saved only once per row.
	/// </summary>
	public void ownSaveButton(){
		string name = ownItem.transform.FindChild("name_input").GetComponent<InputField>().text;

		// The name is read before the request, so the label later shows the text that was sent.
		Api.instance.saveOwnName(name, delegate (string result) {
			JSONNode data = JSON.Parse(result);
			if(data["success"].AsInt == 0){
				//there is an error
				return;
			}

			ownItem.transform.FindChild("name").GetComponent<Text>().text = name;
			Destroy(ownItem.transform.FindChild("name_input").gameObject);
			Destroy(ownItem.transform.FindChild("saveButton").gameObject);
			
			Message.instance.Show(Lang.instance.getKey("username_saved"), MessageType.Info);
		});
	}




}
