/// <summary>
/// Builds the achievements of both sides: ten in each group, a group being a tier of one side.
/// The order of the calls below is the order in which the progress of a side is saved, so new
/// achievements go at the end of their side.
/// </summary>
public static class AchievementFactory
{
	/// <summary>
	/// Returns a new collection of one hundred achievements, fifty per side: the five Order groups
	/// come first, then the five Chaos groups, with ten achievements in each group.
	/// GetProgressValues walks the list in the order it was filled, so the position of an entry
	/// here is its slot in the saved array of its side. For example, Order slot 0 is Braveheart and
	/// Chaos slot 0 is Demolisher. All names and task texts are looked up now, so the Texts passed
	/// in must already hold every key.
	/// </summary>
	public static AchievementsCollection GetDefaultAchievementsCollection(Texts texts)
	{
		// The new collection keeps CurrentSide at Unknown, so none of these achievements can
		// progress until Init is called on it.
		AchievementsCollection collection = new AchievementsCollection();

		// Novice
		Add(collection, texts, EOrderAchievementType.Braveheart, EAchievmentGroup.Novice, 1);
		// The objective is also the number shown in the task text: the {0} in Recruiter's task
		// string becomes 20.
		Add(collection, texts, EOrderAchievementType.Recruiter, EAchievmentGroup.Novice, 20);
		Add(collection, texts, EOrderAchievementType.Architect, EAchievmentGroup.Novice, 10);
		Add(collection, texts, EOrderAchievementType.Improver, EAchievmentGroup.Novice, 10);
		Add(collection, texts, EOrderAchievementType.Enchanter, EAchievmentGroup.Novice, 10);
		Add(collection, texts, EOrderAchievementType.Healer, EAchievmentGroup.Novice, 50);
		Add(collection, texts, EOrderAchievementType.Tutor, EAchievmentGroup.Novice, 20);
		// An objective of 1 means the first counted event completes the achievement, as for
		// Braveheart above and Sage here.
		Add(collection, texts, EOrderAchievementType.Sage, EAchievmentGroup.Novice, 1);
		Add(collection, texts, EOrderAchievementType.Broker, EAchievmentGroup.Novice, 1);
		Add(collection, texts, EOrderAchievementType.Liberator, EAchievmentGroup.Novice, 10);

		// Duke
		Add(collection, texts, EOrderAchievementType.RoyalRecruiter, EAchievmentGroup.Duke, 500);
		// The Duke group takes Order slots 10 to 19: RoyalRecruiter is at 10 and GrandArchitect
		// here is at 11.
		Add(collection, texts, EOrderAchievementType.GrandArchitect, EAchievmentGroup.Duke, 100);
		Add(collection, texts, EOrderAchievementType.HighPriest, EAchievmentGroup.Duke, 10000);
		Add(collection, texts, EOrderAchievementType.BandOfThugs, EAchievmentGroup.Duke, 1);
		Add(collection, texts, EOrderAchievementType.Hero, EAchievmentGroup.Duke, 1);
		Add(collection, texts, EOrderAchievementType.Splendid, EAchievmentGroup.Duke, 1);
		Add(collection, texts, EOrderAchievementType.SafetyFirst, EAchievmentGroup.Duke, 1);
		Add(collection, texts, EOrderAchievementType.SolarPowered, EAchievmentGroup.Duke, 1);
		Add(collection, texts, EOrderAchievementType.NightWatch, EAchievmentGroup.Duke, 1);
		Add(collection, texts, EOrderAchievementType.OutOfAmmunition, EAchievmentGroup.Duke, 1);

		// Emperor
		Add(collection, texts, EOrderAchievementType.Garrison, EAchievmentGroup.Emperor, 1);
		// The Emperor group takes Order slots 20 to 29.
		Add(collection, texts, EOrderAchievementType.BringItOn, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.Protector, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.Antidote, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.Savior, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.MightyTwins, EAchievmentGroup.Emperor, 50);
		Add(collection, texts, EOrderAchievementType.TowerDefence, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.Avalanche, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.KnightlyCouple, EAchievmentGroup.Emperor, 1);
		Add(collection, texts, EOrderAchievementType.Immortals, EAchievmentGroup.Emperor, 1);

		// Crusade
		Add(collection, texts, EOrderAchievementType.Victor, EAchievmentGroup.Crusade, 1);
		// The Crusade group takes Order slots 30 to 39.
		Add(collection, texts, EOrderAchievementType.TooEasy, EAchievmentGroup.Crusade, 1);
		Add(collection, texts, EOrderAchievementType.YourMajesty, EAchievmentGroup.Crusade, 1);
		Add(collection, texts, EOrderAchievementType.Unstoppable, EAchievmentGroup.Crusade, 10);
		Add(collection, texts, EOrderAchievementType.RoyalArmy, EAchievmentGroup.Crusade, 1);
		Add(collection, texts, EOrderAchievementType.UltimatePower, EAchievmentGroup.Crusade, 1);
		Add(collection, texts, EOrderAchievementType.YouShallNotPass, EAchievmentGroup.Crusade, 1);
		Add(collection, texts, EOrderAchievementType.Harbinger, EAchievmentGroup.Crusade, 5);
		Add(collection, texts, EOrderAchievementType.Survivor, EAchievmentGroup.Crusade, 1);
		// Indoctrinated, at Order slot 39, shares with Possessed the largest objective in the
		// list, 36000.
		Add(collection, texts, EOrderAchievementType.Indoctrinated, EAchievmentGroup.Crusade, 36000);

		// Duelist
		Add(collection, texts, EOrderAchievementType.Lucky, EAchievmentGroup.Duelist, 5);
		// The Duelist group takes Order slots 40 to 49, starting with Lucky at 40.
		Add(collection, texts, EOrderAchievementType.OneManArmy, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.Perfectionist, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.FlawlessTactics, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.MasterCamper, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.AFK, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.Fanatic, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.SquadTactics, EAchievmentGroup.Duelist, 1);
		Add(collection, texts, EOrderAchievementType.Veteran, EAchievmentGroup.Duelist, 10);
		// Phoenix is the last Order entry, at slot 49. SetProgressValues fills Order slots only
		// while saved values remain, so an entry added after this one keeps its starting progress
		// when a save with fifty values is loaded.
		Add(collection, texts, EOrderAchievementType.Phoenix, EAchievmentGroup.Duelist, 1);

		// Greenhorn
		Add(collection, texts, EChaosAchievementType.Demolisher, EAchievmentGroup.Greenhorn, 25);
		// Chaos slots start again at 0 with Demolisher, and Butcher here is slot 1. Each side is
		// saved as its own array, filtered by side.
		Add(collection, texts, EChaosAchievementType.Butcher, EAchievmentGroup.Greenhorn, 500);
		Add(collection, texts, EChaosAchievementType.BloodyBreeder, EAchievmentGroup.Greenhorn, 50);
		Add(collection, texts, EChaosAchievementType.Expansionist, EAchievmentGroup.Greenhorn, 25);
		Add(collection, texts, EChaosAchievementType.Overseer, EAchievmentGroup.Greenhorn, 50);
		Add(collection, texts, EChaosAchievementType.Shaman, EAchievmentGroup.Greenhorn, 10);
		Add(collection, texts, EChaosAchievementType.Aggresiveness, EAchievmentGroup.Greenhorn, 25);
		Add(collection, texts, EChaosAchievementType.Viperous, EAchievmentGroup.Greenhorn, 50);
		Add(collection, texts, EChaosAchievementType.Everstrong, EAchievmentGroup.Greenhorn, 1);
		Add(collection, texts, EChaosAchievementType.NightCrawlers, EAchievmentGroup.Greenhorn, 1);

		// Brute
		Add(collection, texts, EChaosAchievementType.Killer, EAchievmentGroup.Brute, 1);
		// The Brute group takes Chaos slots 10 to 19.
		Add(collection, texts, EChaosAchievementType.Savage, EAchievmentGroup.Brute, 5);
		Add(collection, texts, EChaosAchievementType.StoneGolem, EAchievmentGroup.Brute, 10);
		Add(collection, texts, EChaosAchievementType.Hedgehog, EAchievmentGroup.Brute, 10);
		Add(collection, texts, EChaosAchievementType.Inquisitor, EAchievmentGroup.Brute, 1000);
		Add(collection, texts, EChaosAchievementType.Glory, EAchievmentGroup.Brute, 1);
		Add(collection, texts, EChaosAchievementType.MightyMinions, EAchievmentGroup.Brute, 1);
		Add(collection, texts, EChaosAchievementType.Berserk, EAchievmentGroup.Brute, 1);
		Add(collection, texts, EChaosAchievementType.Blitz, EAchievmentGroup.Brute, 1);
		Add(collection, texts, EChaosAchievementType.TotalChaos, EAchievmentGroup.Brute, 1);

		// Warlord
		Add(collection, texts, EChaosAchievementType.Siege, EAchievmentGroup.Warlord, 1);
		// The Warlord group takes Chaos slots 20 to 29.
		Add(collection, texts, EChaosAchievementType.EvilishConfidence, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.CannonFodder, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.DeadlyPoison, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.CatchEmAll, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.DeadTired, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.Overhauling, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.SpineChilling, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.Onslaught, EAchievmentGroup.Warlord, 1);
		Add(collection, texts, EChaosAchievementType.Meatlovers, EAchievmentGroup.Warlord, 1);

		// Carnage
		Add(collection, texts, EChaosAchievementType.Conqueror, EAchievmentGroup.Carnage, 1);
		// The Carnage group takes Chaos slots 30 to 39.
		Add(collection, texts, EChaosAchievementType.PieceOfCake, EAchievmentGroup.Carnage, 1);
		Add(collection, texts, EChaosAchievementType.GloriousOverlord, EAchievmentGroup.Carnage, 1);
		// Demolisher1000 is a separate type from Demolisher. Its texts are under
		// AchievementDemolisher1000 and its ID is chaos.demolisher1000.
		Add(collection, texts, EChaosAchievementType.Demolisher1000, EAchievmentGroup.Carnage, 1000);
		Add(collection, texts, EChaosAchievementType.Possessed, EAchievmentGroup.Carnage, 36000);
		Add(collection, texts, EChaosAchievementType.Propaganda, EAchievmentGroup.Carnage, 5);
		Add(collection, texts, EChaosAchievementType.Undying, EAchievmentGroup.Carnage, 1);
		Add(collection, texts, EChaosAchievementType.NeedMoreBrains, EAchievmentGroup.Carnage, 1);
		Add(collection, texts, EChaosAchievementType.ShadowWarriors, EAchievmentGroup.Carnage, 1);
		Add(collection, texts, EChaosAchievementType.Glutton, EAchievmentGroup.Carnage, 1);

		// Brawler
		Add(collection, texts, EChaosAchievementType.WastedTalent, EAchievmentGroup.Brawler, 1);
		// The Brawler group takes Chaos slots 40 to 49.
		Add(collection, texts, EChaosAchievementType.HordeOfOne, EAchievmentGroup.Brawler, 1);
		Add(collection, texts, EChaosAchievementType.Purge, EAchievmentGroup.Brawler, 1);
		Add(collection, texts, EChaosAchievementType.Piranhas, EAchievmentGroup.Brawler, 1);
		Add(collection, texts, EChaosAchievementType.Trivial, EAchievmentGroup.Brawler, 1);
		Add(collection, texts, EChaosAchievementType.SecondWind, EAchievmentGroup.Brawler, 1);
		Add(collection, texts, EChaosAchievementType.Nemesis, EAchievmentGroup.Brawler, 1);
		Add(collection, texts, EChaosAchievementType.FastAndFurious, EAchievmentGroup.Brawler, 5);
		Add(collection, texts, EChaosAchievementType.LurkingEvil, EAchievmentGroup.Brawler, 1);
		// Anihilator is the last Chaos entry, at slot 49. As with Phoenix, a Chaos entry added
		// after it keeps its starting progress when a save with fifty values is loaded.
		Add(collection, texts, EChaosAchievementType.Anihilator, EAchievmentGroup.Brawler, 5);

		// The collection is returned with no game, side or listener set. Rewards and events only
		// begin after Init.
		return collection;
	}

	/// <summary>
	/// Taking an Order enum fixes the side to Order, so an Order type cannot be filed under Chaos.
	/// ToString gives the member name, such as Braveheart, and that is also the key Find looks up.
	/// </summary>
	private static void Add(AchievementsCollection collection, Texts texts, EOrderAchievementType eType, EAchievmentGroup eGroup, int nObjective)
	{
		// The side and the type string travel together from here, into both the text keys and the
		// ID.
		Add(collection, texts, ESide.Order, eType.ToString(), eGroup, nObjective);
	}

	/// <summary>
	/// This is the Chaos counterpart: Demolisher becomes side Chaos with the type string
	/// Demolisher.
	/// </summary>
	private static void Add(AchievementsCollection collection, Texts texts, EChaosAchievementType eType, EAchievmentGroup eGroup, int nObjective)
	{
		// Find(EChaosAchievementType) uses the same ToString form, so its dictionary lookup
		// matches the type stored here.
		Add(collection, texts, ESide.Chaos, eType.ToString(), eGroup, nObjective);
	}

	/// <summary>
	/// nObjective is the progress that completes it: a count of events, or seconds for the time
	/// played. The texts are "Achievement&lt;Type&gt;" for the name and "Achievement&lt;Type&gt;Task"
	/// for the task, whose {0} is the objective.
	/// </summary>
	private static void Add(AchievementsCollection collection, Texts texts, ESide eSide, string strType, EAchievmentGroup eGroup, int nObjective)
	{
		// For Braveheart, the name key is AchievementBraveheart.
		string strName = texts.GetText("Achievement" + strType);
		// The task key adds Task, as in AchievementRecruiterTask. string.Format puts the objective
		// in place of {0}, and a task text without {0} simply does not show it.
		string strTask = string.Format(texts.GetText("Achievement" + strType + "Task"), nObjective);
		// Both parts are lower-cased and joined with a dot, so Order and Braveheart give
		// order.braveheart. UpdateGameCenter logs this ID with the percentage.
		string strGameCenterID = eSide.ToString().ToLowerInvariant() + "." + strType.ToLowerInvariant();

		// The collection appends the achievement to its ordered list and files it by side and
		// type. A type added twice on one side would therefore take two save slots, while Find
		// would return only the later one.
		collection.Add(new Achievement(eSide, strType, eGroup, nObjective, strName, strTask, strGameCenterID));
	}
}
