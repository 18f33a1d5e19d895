/*
 * Serves fixed tables of ids and localization name keys, plus sprite arrays set in the inspector,
 * to the other scripts. The getters hand out the arrays themselves, so writing into a returned
 * array changes it for every later caller. Parallel arrays line up by index: namePlayers[i]
 * belongs to idPlayers[i], descriptionStages[i] to nameStages[i], and nameMembers[i] and
 * imageMembers[i] to idMembers[i]. The two dictionary methods rebuild that member pairing on each
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's data: players, members and stages with their ids, name keys and images. Name keys
/// are the English default names and are looked up in LocalizationManager.
/// </summary>
public class ResourceManager : MonoBehaviour
{
	// ======================================
	// ATTACHABLE
	// ======================================
	public Sprite[] imagePlayers;
	public Sprite[] imageMembers;
	public Sprite[] imageStages;
	// ======================================

	// ======================================
	// PUBLIC
	// ======================================
	public string[] idMembers = { "whitecat", "blackcat", "dog", "rabbit", "panda", "penguin", "fox", "bear" };
	/// <summary>
	/// Public arrays are serialized by Unity, so values saved in the inspector replace these
	/// initial lists.
	/// </summary>
	public string[] idBuildingsCity = { "cityTower", "cityShop", "cityStation" };
	public string[] idBuildingsKitchen = { "kitchenOven", "kitchenTable", "kitchenShelf" };
	public string[] idBuildingsPark = { "parkFountain", "parkBench", "parkTree" };
	// ======================================

	// ======================================
	// PRIVATE
	// ======================================
	// Free players come first; the others are sold in the app store under their id.
	string[] idPlayers = { "boy", "girl", "older", "child" };
	string[] idPlayersFree = { "boy", "girl" };
	string[] idPlayersPurchased = { "older", "child" };
	/// <summary>
	/// Display names for idPlayers by index, e.g. id "older" shows as "grandpa".
	/// </summary>
	string[] namePlayers = { "boy", "girl", "grandpa", "kid" };
	string[] nameMembers = { "white cat", "black cat", "dog", "rabbit", "panda", "penguin", "fox", "bear" };
	string[] nameStages = { "STAGE_CITY", "STAGE_KITCHEN", "STAGE_PARK" };
	string[] descriptionStages = { "STAGE_CITY_DESCRIPTION", "STAGE_KITCHEN_DESCRIPTION", "STAGE_PARK_DESCRIPTION" };
	// ======================================

	public string[] GetIdPlayers() { return idPlayers; }
	public string[] GetIdPlayersFree() { return idPlayersFree; }
	public string[] GetIdPlayersPurchased() { return idPlayersPurchased; }
	public string[] GetNamePlayers() { return namePlayers; }
	public Sprite[] GetImagePlayers() { return imagePlayers; }
	public string[] GetIdMembers() { return idMembers; }
	public string[] GetNameStage() { return nameStages; }
	public string[] GetDescriptionStage() { return descriptionStages; }
	public Sprite[] GetImageStage() { return imageStages; }

	public Dictionary<string, string> GetNameMemberDictionary()
	{
		// Zip stops at the shorter array, and ToDictionary throws on a repeated id; eight ids and
		// eight names give eight entries.
		return idMembers.Zip(nameMembers, (id, name) => new { id, name }).ToDictionary(m => m.id, m => m.name);
	}

	public Dictionary<string, Sprite> GetSpriteMemberDictionary()
	{
		// With fewer sprites assigned, the last ids get no entry: six sprites leave out "fox" and
		// "bear".
		return idMembers.Zip(imageMembers, (id, sprite) => new { id, sprite }).ToDictionary(m => m.id, m => m.sprite);
	}
}
