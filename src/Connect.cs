using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Talks to the game's server (on the scene object "Connector"). Every call with two callbacks
/// calls exactly one of them when the request ends (onSuccess on a good answer, onFailed on any
/// error); either may be null.
/// </summary>
public class Connect : MonoBehaviour {

	// Base address of the server, e.g. "http://127.0.0.1:5000/" (added: the scene sets it; no
	// address is written into the code).
	public string ServerUrl = "";

	// Called when AutoLogin has logged in and loaded the user's values into DB.
	public Action ActionSuccessLogin;
	// Called when AutoLogin fails (ProgressManager then tells the user to restart).
	public Action ActionFailedLogin;

	// Coroutine started by ProgressManager while DB.UserID is empty: logs in with the ID kept in
	// ZDatabase, or registers a new user and keeps its ID; loads the user's values into DB (UserID,
	// names, coins, EX, X, stamina, wear, tricks, unlocked pieces, rank history, visitors, time gap);
	// then ActionSuccessLogin or ActionFailedLogin.
	public IEnumerator AutoLogin () {
		throw new NotImplementedException ();
	}

	// Saves the user's parameters (coins, EX, X, stamina, name, unlocked pieces, trick states).
	public void SaveChangeParam (Action onSuccess, Action onFailed) {
	}

	// Saves CurrentEx (Skater, after DB.AddEx).
	public void SaveEx (Action onSuccess, Action onFailed) {
	}

	// Saves the X counts (UIDialog, after a purchase was paid).
	public void SaveX (Action onSuccess, Action onFailed) {
	}

	// Logs a purchase of num X: receipt null before buying (success lets UIDialog start the store
	// purchase), then once more with the store's receipt and no callbacks.
	public void SaveIap (int num, string receipt, Action onSuccess, Action onFailed) {
	}

	// Saves DB.StrWear (UIController after the wear editor closes). No answer is awaited.
	public void SaveEditSkater () {
	}

	// Saves the battle result: DB.CurrentRankHistory, CurrentEx and stamina.
	public void SaveBattleResult (Action onSuccess, Action onFailed) {
	}

	// Sends an error report text (ProgressManager's log callback, first error only). Fire and forget.
	public void ErrorReport (string str) {
	}

	// Fetches the server time and sets DB.GapDeviceTime (server - device, ms).
	public void GetUtcTime (Action onSuccess, Action onFailed) {
	}

	// Fetches the bot players into DB.BotStock (before a battle room is made).
	public void GetBotPlayers (Action onSuccess, Action onFailed) {
	}

	// Downloads a park file and hands it to DB.dbJib.SetJsonPark: "pj_battle_N.json" (N 1..8) as
	// park 2, "pj_USERNAME.json" as park 1.
	public void GetParkJson (string fileName, Action onSuccess, Action onFailed) {
	}

	// Uploads DB.dbJib.JsonParkMy as "pj_" + UserID + ".json" and marks the park released (open).
	public void SaveParkJson (Action onSuccess, Action onFailed) {
	}

	// Fills DB.ListParkInfoNew (isNew: the newest released parks, 48) or DB.ListParkInfoPick (24)
	// and loads each park's thumbnail into images[i].sprite as it arrives; images has one per slot.
	public void GetOtherUsers (bool isNew, List<Image> images, Action onSuccess, Action onFailed) {
	}

	// Loads userName's park thumbnail (PictureController.TakePark) into image.sprite.
	public void GetParkImage (Image image, string userName) {
	}

	// Loads userName's face picture (PictureController.TakeFace) into image.sprite.
	public void GetFaceImage (Image image, string userName) {
	}

	// Uploads a picture of the user: kind "face" or "park", png bytes (added: PictureController).
	public void SaveImage (string kind, byte[] png, Action onSuccess, Action onFailed) {
	}

	// Records a visit to DB.CurrentParkOwnerName's park with the player's wear and trick string,
	// sharing ex EX with the owner (1 on arrival, then each EX gain there).
	public void Visit (int ex) {
	}

	// Forgets the current visit record, so the next Visit starts a new one (park change).
	public void ClearVisitCache () {
	}
}
