/*
 * Wraps a game's HTTP backend: a persistent singleton sets the request domain once in Awake, and
 * each public method builds a string dictionary and posts it to one "api.php?i=..." endpoint
 * through URLRequest. Nearly every request carries the stored hash and userID, the system
 * language, app version and app name; sendLog sends only the first three of those. sendUserDetail
 * should run early, because a "new" reply from it writes the hash and userID that all later
 * requests read back from SecurePlayerPrefs. Report-style calls return at once in the macOS
 * editor. Query calls hand the raw reply string to the caller's WWWCallBack.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Api : MonoBehaviour {

	/// <summary>
	/// Signature for the callback of sendUserDetail: the numeric user id from the reply and its
	/// "remote" JSON node.
	/// </summary>
	public delegate void UserIDRetrieved(int userID,JSONNode remoteData);
	/// <summary>
	/// Holds the latest callback passed to sendUserDetail; the reply handler reads this field only
	/// when the reply arrives.
	/// </summary>
	public UserIDRetrieved userIDRetrieved;

	/// <summary>
	/// Set by the first Api to wake; later copies see a non-null instance and destroy their
	/// GameObject.
	/// </summary>
	public static Api instance=null;
	/// <summary>
	/// Base address; every endpoint below is a relative path appended to it by URLRequest.
	/// </summary>
	private string url = "https://scores.example/api";
	private void Awake(){
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
		DontDestroyOnLoad(gameObject);

		// Must run before any request, because the methods pass only relative paths such as
		// "api.php?i=levels".
		URLRequest.Domain = url;
	}

	public void getScoreList(List<string> friends,WWWCallBack callBack){

		Dictionary<string, string> data = new Dictionary<string, string>();
		// Joins names with commas, e.g. ["a","b","c"] gives "a,b,c". Aggregate has no seed here,
		// so an empty list throws InvalidOperationException before anything is sent.
		string friendList =friends.Aggregate ((i,j)=>i+","+j);

		data.Add("lang",Application.systemLanguage.ToString());
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("friendList",friendList);
		URLRequest.Post("api.php?i=getScoreList",data,callBack);
	}
	/// <summary>
	/// Fire-and-forget: no callback is passed, so the caller gets no reply. data1 is sent only when
	/// non-null.
	/// </summary>
	public void saveScore(string gameMode,string score,string data1=null){
		// Skips the report when running in the macOS editor; the other report methods begin with
		// the same check.
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("gameMode",gameMode);
		// The score goes out through Encrypt.encrypt, never as plain text.
		data.Add("score",Encrypt.encrypt(score));
		if (data1 != null){
			data.Add ("data1",data1);
		}
		// The checksum is the Md5Sum of the same encrypted string sent as "score", so both fields
		// come from one value.
		data.Add("checksum",Encrypt.Md5Sum(Encrypt.encrypt(score)));
		URLRequest.Post("api.php?i=saveScore",data);
	}
	/// <summary>
	/// Reports a level result for a named mode; status is passed through unchanged, and the
	/// optional data1 and data2 are added only when non-null.
	/// </summary>
	public void saveModLevelFail(string modName,string status,int level,string data1=null,string data2=null){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("modName",modName);
		data.Add("status",status);
		data.Add("level",level.ToString());
		if (data1 != null) {
			data.Add("data1",data1);
		}
		if (data2 != null) {
			data.Add ("data2",data2);
		}
		URLRequest.Post("api.php?i=saveModLevelFail",data);
	}
	/// <summary>
	/// Same as saveModLevelFail but identifies the level by numeric mod, group and level instead of
	/// a mode name.
	/// </summary>
	public void saveLevelFail(string status,int mod,string group,int level,string data1=null,string data2=null){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("status",status);
		data.Add("mod",mod.ToString());
		data.Add("group",group);
		data.Add("level",level.ToString());
		if (data1 != null) {
			data.Add("data1",data1);
		}
		if (data2 != null) {
			data.Add ("data2",data2);
		}
		URLRequest.Post("api.php?i=saveLevelFail",data);
	}
	/// <summary>
	/// Reports which boost was used on a level identified by mod, group and level; no reply is
	/// read.
	/// </summary>
	public void saveBoostReport(int mod,string group,int level,string boostType){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add ("boostType",boostType);
		data.Add("level",level.ToString());
		data.Add("mod",mod.ToString());
		data.Add("group",group);
		URLRequest.Post("api.php?i=saveBoostReport",data);
	}
	/// <summary>
	/// Boost report for a level inside a named mode.
	/// </summary>
	public void saveModLevelBoostReport(string modName,int level,string boostType){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add ("boostType",boostType);
		data.Add("level",level.ToString());
		data.Add("modName",modName);
		URLRequest.Post("api.php?i=saveModLevelBoostReport",data);
	}
	/// <summary>
	/// Sends the push token together with the facebookID; there is no editor check, so this also
	/// posts from the macOS editor.
	/// </summary>
	public void saveToken(string facebookID,string pushToken){

		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("pushToken",pushToken);
		data.Add("facebookID",facebookID);
		URLRequest.Post("api.php?i=saveToken",data);
	}
	/// <summary>
	/// Posts the theme name to the "setThemeStatus" endpoint; no reply is read.
	/// </summary>
	public void updateThemeStatus(string themeName){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("theme",themeName);
		URLRequest.Post("api.php?i=setThemeStatus",data);
	}
	/// <summary>
	/// Registers or identifies the player. It overwrites the stored callback first, so if a second
	/// call comes before the first reply, that first reply runs the newer callback.
	/// </summary>
	public void sendUserDetail(UserIDRetrieved callback){
		userIDRetrieved = callback;
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("platform",Application.platform.ToString());
		URLRequest.Post("api.php?i=user",data,new WWWCallBack((result)=>{
			// A reply that is not JSON leaves json without usable fields; the "success" check that
			// follows then reads as 0.
			JSONNode json = JSON.Parse(result);


			// When success is 0 the handler returns without invoking the callback, so the caller
			// gets no signal at all.
			if(json["success"].AsInt == 0){
				return;
			}

			// Only a "new" player's reply persists the credentials; for a known player the stored
			// hash and userID stay as they are.
			if(json["status"].Value == "new"){
				// The + "" turns each JSON value into a plain string before storing it; these
				// values feed the hash and userID of every later request.
				SecurePlayerPrefs.SetString("Game.hash",json["hash"].Value+"");
				SecurePlayerPrefs.SetString("Game.userID",json["userID"].Value+"");
			}
			// The id comes from the reply, not from storage, so it is passed on even when status
			// is not "new".
			if(userIDRetrieved != null)userIDRetrieved(json["userID"].AsInt,json["remote"]);

		}));
	}
	/// <summary>
	/// Fetches one page of a leaderboard; page is sent as given and the raw reply goes to callBack.
	/// The three leaderboard methods below work the same way with another endpoint.
	/// </summary>
	public void endlessLeaderBoard(string page,WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("page",page);
		URLRequest.Post("api.php?i=endless_leaderboard",data,callBack);
	}
	public void bonusFifteenLeaderBoard(string page,WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("page",page);
		URLRequest.Post("api.php?i=bonusFifteen_leaderboard",data,callBack);
	}
	public void makeFifteenLeaderBoard(string page,WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("page",page);
		URLRequest.Post("api.php?i=makeFifteen_leaderboard",data,callBack);
	}
	/// <summary>
	/// Like the other leaderboards but also sends friends, a single string built by the caller.
	/// </summary>
	public void facebookLeaderBoard(string page,string friends,WWWCallBack callBack){

		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("page",page);
		data.Add("friends",friends);
		URLRequest.Post("api.php?i=facebook_leaderboard",data,callBack);
	}
	public void classicLeaderBoard(string page,WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("page",page);
		URLRequest.Post("api.php?i=classic_leaderboard",data,callBack);
	}
	/// <summary>
	/// Error text is sent with no callback and skipped in the macOS editor.
	/// </summary>
	public void sendError(string error){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		// Appends the local time in 12-hour form, e.g. "boom" at 15:04:05 becomes "boom /
		// D:03:04:05"; with no AM/PM marker, morning and afternoon look the same.
		data.Add("error",(error+" / D:"+DateTime.Now.ToString("hh:mm:ss")));
		URLRequest.Post("api.php?i=error",data);
	}
	/// <summary>
	/// Unlike the others, this request carries no lang or app_name field, only hash, userID and
	/// version before the log fields.
	/// </summary>
	public void sendLog(string level,string message,string trace,string device){
		if (Application.platform == RuntimePlatform.OSXEditor) {
			return;
		}
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add ("version",Settings.app_version);
		data.Add("level",level);
		data.Add("message",message);
		data.Add("trace",trace);
		data.Add("device",device);
		URLRequest.Post("api.php?i=log",data);
	}
	/// <summary>
	/// Sends a score string as given, not encrypted, and returns the stats reply to callBack.
	/// </summary>
	public void getStats(string score,WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("score",score);
		URLRequest.Post("api.php?i=stats",data,callBack);
	}
	/// <summary>
	/// Posts only the shared fields to the "statsNumber" endpoint; the reply goes to callBack.
	/// </summary>
	public void getStatsNumber(WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		URLRequest.Post("api.php?i=statsNumber",data,callBack);
	}
	/// <summary>
	/// CountryCode is read from plain PlayerPrefs, not SecurePlayerPrefs; if it was never set,
	/// GetString returns an empty string and that is sent.
	/// </summary>
	public void getRemoteSettings(WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add ("countryCode", PlayerPrefs.GetString ("CountryCode"));
		data.Add("platform",Application.platform.ToString());
		URLRequest.Post("api.php?i=remoteSettings",data,callBack);
	}
	public void getLevels(WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		// Sends one more than Helper.daysLeft(), e.g. 4 becomes "5".
		data.Add("daysLeft",(Helper.daysLeft()+1)+"");
		data.Add("platform",Application.platform.ToString());
		URLRequest.Post("api.php?i=levels",data,callBack);
	}

	/// <summary>
	/// Same fields as getAds; only the endpoint differs.
	/// </summary>
	public void getModeLevels(WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("platform",Application.platform.ToString());
		URLRequest.Post("api.php?i=mode_levels",data,callBack);
	}
	public void getAds(WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("platform",Application.platform.ToString());
		URLRequest.Post("api.php?i=ads",data,callBack);
	}
	/// <summary>
	/// lang carries the device language as everywhere else; the language being asked for goes in
	/// newLang.
	/// </summary>
	public void getLang(string lang, WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("newLang",lang);
		URLRequest.Post("api.php?i=lang",data,callBack);
	}
	/// <summary>
	/// Posts the new display name to the "updateName" endpoint and returns the reply to callBack.
	/// </summary>
	public void saveOwnName(string name,WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("hash",SecurePlayerPrefs.GetString("Game.hash"));
		data.Add("userID",SecurePlayerPrefs.GetString("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add("version",Settings.app_version);
		data.Add("app_name",Settings.app_name);
		data.Add("name",name);
		URLRequest.Post("api.php?i=updateName",data,callBack);
	}
	/// <summary>
	/// Merges caller fields after the shared ones. Dictionary.Add throws ArgumentException on a
	/// duplicate key, so list must not hold hash, userID, lang, version or app_name, or repeat a
	/// key.
	/// </summary>
	public void updateData(Dictionary<string, string> list, WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add ("hash", SecurePlayerPrefs.GetString ("Game.hash"));
		data.Add ("userID", SecurePlayerPrefs.GetString ("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version", Settings.app_version);
		data.Add("app_name",Settings.app_name);
		foreach (KeyValuePair<string,string> pair in list){
			data.Add (pair.Key,pair.Value);
		}
		URLRequest.Post ("api.php?i=updateData", data, callBack);
	}
	/// <summary>
	/// Posts only the shared fields to the "languages" endpoint; the reply goes to callBack.
	/// </summary>
	public void getLanguages(WWWCallBack callBack){
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add ("hash", SecurePlayerPrefs.GetString ("Game.hash"));
		data.Add ("userID", SecurePlayerPrefs.GetString ("Game.userID"));
		data.Add("lang",Application.systemLanguage.ToString());
		data.Add ("version", Settings.app_version);
		data.Add("app_name",Settings.app_name);
		URLRequest.Post ("api.php?i=languages", data, callBack);
	}
	/// <summary>
	/// Asks for a generated share image with the given data and score and returns it as a texture
	/// through callBack.
	/// </summary>
	public void getShareImage(string data,int score, WWWCallBackTexture callBack){
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add ("hash", SecurePlayerPrefs.GetString ("Game.hash"));
		form.Add ("userID", SecurePlayerPrefs.GetString ("Game.userID"));
		form.Add("lang",Application.systemLanguage.ToString());
		form.Add ("version", Settings.app_version);
		form.Add("app_name",Settings.app_name);
		form.Add("data",data);
		form.Add("score",score+"");

		// Made before the request at 680 by 280 and handed to URLRequest.GetTexture, which is
		// expected to fill it.
		Texture2D texture = new Texture2D(680, 280);

		URLRequest.GetTexture ("api.php?i=shareImage", form,texture,new WWWCallBack((result)=>{
			// Only the reply "1" counts as success; the caller then owns the texture and should
			// destroy it when done.
			if(result=="1"){
				callBack(texture);
			}else{
				// On any other reply the texture is destroyed here and callBack gets null, so
				// callers must check for null.
				Destroy(texture);
				callBack(null);
			}
		}));
	}
}
