/*
 * Holds player and session state as public fields on a Unity component: currencies, progress
 * counters, settings flags, offer and reward bookkeeping, pending server messages and per-side
 * country and city score strings. The class has no methods; its properties only convert or route
 * stored fields. The OneTimeOffer properties decode a start time kept as a long and derive
 * started, in-progress and remaining time from it, and the CurrentSide properties choose between
 * paired Order and Chaos fields by the current Side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ClashOfLights;

public class SharedState : MonoBehaviour
{
	public ETryMultiplayer					m_eTry;
	public ESide							Side;
	public ECurrency						m_eCurrency							= ECurrency.UnKnow;

	public FixedPoint						Difficulty							= 0;
	public ItemDataManager					ItemManager;
	public ItemDataManager					NetworkItemManager;

	public ESide							NextSide;
	public EGameType						GameType;
	public int								MapNumber;
	public int								TotalFramesRendered;
	public ELastGame						LastGame;

	public FixedPoint						TotalSecondsPlayed		= 0.0f;
	public FixedPoint						TotalSecondsMainMenu	= 0.0f;
	public FixedPoint						TotalSecondsStory		= 0.0f;

	public int								BuildingsLost;
	public float							DamageDoneByPlayerWarriors;
	public float							DamageDoneByPlayerBuildings;
	public int								ResourcesSpent;

	public string							NextStageName;
	public string							ReturnStageName;
	public int								BattlesWithoutLosingUnits;
	public int								OrderUpgradesItemIndex;
	public int								ChaosUpgradesItemIndex;

	public DateTime							TimeOnPause;
	public Texts							Texts;
	public bool								DebugStabilityTesting;
	public FixedPoint						DebugStabilityTimer	= 0.0f;
	public bool								FacebookLoginRewarded;
	public bool								TwitterLoginRewarded;
	public long								LastVersionCheckTime;
	public long								DailyRewardStartLocalTime;
	public long								DailyRewardStartServerTime;
	public bool								PlayedSeriouslySinceLastBonus;
	public int								DailyRewardDaysCompleted;

	public EMultiplayerGameType				MultiplayerGameType;
	public EAchievmentGroup					CurrentOrderAchievementsGroup;
	/// <summary>
	/// Chaos starts at Greenhorn while CurrentOrderAchievementsGroup takes the enum's default
	/// value.
	/// </summary>
	public EAchievmentGroup					CurrentChaosAchievementsGroup		= EAchievmentGroup.Greenhorn;

	public bool								OneTimeOfferPurchaseInProgress;
	public bool								CompletedTutorial;
	public string							OneTimeOfferLastPrice;

	public long								RawOneTimeOfferStartLocalTime;
	public ESide							OneTimeOfferStartSide;
	public bool								OneTimeOfferEnded;
	public long								LastAskedToRateTime;
	public bool								DontAskToRateAgain;
	public int								SpecialOfferShowCount;
	public int								CohortEventNum;
	public int NextSendMessageID = 1;
	public int ServerReceivedMessagesCount;
	public long								LastSpecialOfferTime;
	/// <summary>
	/// Unsent server messages exist both as this list and as the string below; nothing in this
	/// class links the two.
	/// </summary>
	public LinkedList<string>				UnsentServerMessagesList			= new LinkedList<string>();
	public string							UnsentServerMessages				= string.Empty;
	public string							PendingPurchaseNotifications;
	public string							ReceivedGifts;
	public List<OpenGraphMessage>			UnsentOpenGraphMessages				= new List<OpenGraphMessage>();
	public string							LastPrices;
	public string							FacebookID							= string.Empty;
	public string							FacebookEmail						= string.Empty;
	public string							PlayerID							= string.Empty;
	public string							TenukiCookie						= string.Empty;
	public string							TempPlayerName						= string.Empty;

	public long TrippleOfferValidUntil = 0;
	public bool ShowClickOnShopOffer;
	public int WonOrderMaps = 2;
	public int WonChaosMaps;
	public int TotalAutomatchVictories;
	public int TotalAutomatchDefeats;
	public int TotalPrivateVictories;
	public int TotalPrivateDefeats;
	public bool PurchasedAnything;
	public bool CompletedLastOrderBattle;
	public bool CompletedLastChaosBattle;
	public EDifficulty LastDifficulty;
	public List<int> CompletedMissionsList			= new List<int>();

	/// <summary>
	/// Starting balances for a fresh state: 5000 gold, 0 stars and 20 diamonds, each wrapped in
	/// MaskedInt.
	/// </summary>
	public MaskedInt PlayerGold						= new MaskedInt( 5000 );
	public MaskedInt PlayerStars					= new MaskedInt( 0 );
	public MaskedInt PlayerDiamonds					= new MaskedInt( 20 );

	public List<MapMissions> OrderMissionLists;
	public List<MapMissions> ChaosMissionLists;

	/// <summary>
	/// Reward amounts use the parameterless MaskedInt constructor, unlike the explicitly seeded
	/// balances above.
	/// </summary>
	public MaskedInt RewardGold						= new MaskedInt();
	public MaskedInt RewardDiamonds					= new MaskedInt();
	public int GoldSpentOnPowerups					= 0;
	public EBattleStartType BattleStartType			= EBattleStartType.Unknown;
	public bool LastFacebookBoxChecked				= true;
	public bool LastTwitterBoxChecked				= true;
	/// <summary>
	/// One flag per campaign battle map, each array sized by Global.Consts.Campaign.BattleMap.Count
	/// when the component is created.
	/// </summary>
	public bool[] OrderFacebookRewardedMapsArray	= new bool[ Global.Consts.Campaign.BattleMap.Count ];
	public bool[] ChaosFacebookRewardedMapsArray	= new bool[ Global.Consts.Campaign.BattleMap.Count ];
	public bool[] OrderTwitterRewardedMapsArray		= new bool[ Global.Consts.Campaign.BattleMap.Count ];
	public bool[] ChaosTwitterRewardedMapsArray		= new bool[ Global.Consts.Campaign.BattleMap.Count ];

	public string							SpecialOfferAppUrl					= string.Empty;

	/// <summary>
	/// The start time lives in RawOneTimeOfferStartLocalTime as DateTime.ToBinary output, which
	/// also keeps the DateTime kind; every access converts it.
	/// </summary>
	public DateTime							OneTimeOfferStartLocalTime
	{
		get { return DateTime.FromBinary( RawOneTimeOfferStartLocalTime ); }
		set { RawOneTimeOfferStartLocalTime = value.ToBinary(); }
	}

	public bool								OneTimeOfferInProgress
	{
		get
		{
			return OneTimeOfferStarted &&
					!OneTimeOfferEnded;
		}
	}

	public bool								OneTimeOfferStarted
	{
		// A raw value of 0 decodes to DateTime.MinValue, so the offer counts as not started until
		// the setter stores a real time, and OneTimeOfferInProgress stays false too.
		get { return OneTimeOfferStartLocalTime != DateTime.MinValue; }
	}

	public TimeSpan							OneTimeOfferRemainingTime
	{
		get
		{
			// Start plus the configured duration minus local now: with 3600 seconds and a start
			// ten minutes ago this gives 50 minutes; it turns negative once the offer runs out,
			// and is hugely negative when no offer started because the start is DateTime.MinValue.
			TimeSpan remainingTime =
				OneTimeOfferStartLocalTime
					.AddSeconds( Global.Consts.OneTimeOffers.OfferDuration.ToFloat() ) - DateTime.Now;
			return remainingTime;
		}
	}

	public int[]							LastBattleMarketItemUses			= new int[ 34 ];

	public Dictionary<EMarketplaceItem, int> SelectedSpellsWithCostsInGold		= new Dictionary<EMarketplaceItem, int>();

	public bool								CheckForRewardsAndUpdates			= true;
	public bool								NotificationsEnabled				= true;
	public bool								MusicEnabled						= true;
	public bool								SoundEnabled						= true;
	public int[]							TotalMarketplaceItemUses			= new int[ 34 ];
	public bool								ShowShareWithFriends				= true;
	public bool								ShowSelectDifficulty				= true;
	public bool ShowClickOnShopFirstTime		= true;
	public ShopOffers						ShopOffers							= new ShopOffers();
	public string							PrivatePassword						= string.Empty;
	public string							PendingPurchaseItem					= string.Empty;
	public bool								UsePrivatePassword					= false;
	public bool								RewardForPreviousAchievements		= true;
	public FixedPoint						SecondsBeforeSplashScreen			= 0;
	public AchievementsCollection			Achievements;

	public Location							LastKnownDeviceLocation
	{
		get
		{
			// Builds a new Location from the two stored strings on each read via
			// CreateWithTruncation; the setter stores Country and City as given, and
			// LastKnownDeviceLocationCityOrTown is touched by neither.
			return Location.CreateWithTruncation( LastKnownDeviceLocationCountry, LastKnownDeviceLocationCity );
		}
		set
		{
			LastKnownDeviceLocationCountry = value.Country;
			LastKnownDeviceLocationCity = value.City;
		}
	}
	
	public WorldCoordinates					LastKnownDeviceCoordinates
	{
		get
		{
			// Each read builds a new WorldCoordinates from the two fields; only assigning the
			// property writes them back.
			return new WorldCoordinates( LastKnownDeviceLocationLatitude, LastKnownDeviceLocationLongitude );
		}
		set
		{
			LastKnownDeviceLocationLatitude = value.Latitude;
			LastKnownDeviceLocationLongitude = value.Longitude;
		}
	}
	
	public string							CurrentSideLastKnownCountriesWithScores
	{
		// Every CurrentSide property uses the Order field when Side is ESide.Order and the Chaos
		// field for any other Side, so Side must be set first, and changing it switches which
		// stored set is seen.
		get { return Side == ESide.Order ? OrderLastKnownCountriesWithScores						: ChaosLastKnownCountriesWithScores; }
		set {
			if ( Side == ESide.Order )
			{
				OrderLastKnownCountriesWithScores = value;
			}
			else
			{
				ChaosLastKnownCountriesWithScores = value;
			}
		}
	}

	public string							CurrentSideLastKnownCountryCitiesWithScores
	{
		// Same Side routing, for the per-country city score string.
		get { return Side == ESide.Order ? OrderLastKnownCountryCitiesWithScores					: ChaosLastKnownCountryCitiesWithScores; }
		set
		{
			if ( Side == ESide.Order )
			{
				OrderLastKnownCountryCitiesWithScores = value;
			}
			else
			{
				ChaosLastKnownCountryCitiesWithScores = value;
			}
		}
	}

	public string							CurrentSidePlayerContributionCountriesWithScores
	{
		// Same Side routing, for the player's own country contributions.
		get { return Side == ESide.Order ? OrderPlayerContributionCountriesWithScores				: ChaosPlayerContributionCountriesWithScores; }
		set
		{
			if ( Side == ESide.Order )
			{
				OrderPlayerContributionCountriesWithScores = value;
			}
			else
			{
				ChaosPlayerContributionCountriesWithScores = value;
			}
		}
	}

	public string							CurrentSidePlayerContributionCountryCitiesWithScores
	{
		// Same Side routing, for the player's own city contributions.
		get { return Side == ESide.Order ? OrderPlayerContributionCountryCitiesWithScores			: ChaosPlayerContributionCountryCitiesWithScores; }
		set
		{
			if ( Side == ESide.Order )
			{
				OrderPlayerContributionCountryCitiesWithScores = value;
			}
			else
			{
				ChaosPlayerContributionCountryCitiesWithScores = value;
			}
		}
	}

	public long CurrentSideLastRefreshTimeForAllCountries
	{
		// The only non-string routed value; both side fields start at 0.
		get { return Side == ESide.Order ? OrderLastRefreshTimeForAllCountries						: ChaosLastRefreshTimeForAllCountries; }
		set {
			if ( Side == ESide.Order )
			{
				OrderLastRefreshTimeForAllCountries = value;
			}
			else
			{
				ChaosLastRefreshTimeForAllCountries = value;
			}
		}
	}

	public string							CurrentSideLastRefreshTimesByCountries
	{
		// Same Side routing, for per-country refresh times kept as one string.
		get { return Side == ESide.Order ? OrderLastRefreshTimesByCountries							: ChaosLastRefreshTimesByCountries; }
		set
		{
			if ( Side == ESide.Order )
			{
				OrderLastRefreshTimesByCountries = value;
			}
			else
			{
				ChaosLastRefreshTimesByCountries = value;
			}
		}
	}

	public string							LastKnownDeviceLocationCityOrTown;
	public FixedPoint						LastKnownDeviceLocationLatitude;
	public FixedPoint						LastKnownDeviceLocationLongitude;
	public string							LastKnownDeviceLocationCountry;
	public string							LastKnownDeviceLocationCity;
	/// <summary>
	/// Order-side backing fields for the CurrentSide properties; the Chaos block below mirrors them
	/// one for one.
	/// </summary>
	public string							OrderLastKnownCountriesWithScores;
	public string							OrderLastKnownCountryCitiesWithScores;
	public string							OrderPlayerContributionCountriesWithScores;
	public string							OrderPlayerContributionCountryCitiesWithScores;
	public long								OrderLastRefreshTimeForAllCountries					= 0;
	public string							OrderLastRefreshTimesByCountries;

	public string							ChaosLastKnownCountriesWithScores;
	public string							ChaosLastKnownCountryCitiesWithScores;
	public string							ChaosPlayerContributionCountriesWithScores;
	public string							ChaosPlayerContributionCountryCitiesWithScores;
	public long								ChaosLastRefreshTimeForAllCountries					= 0;
	public string							ChaosLastRefreshTimesByCountries;

	public FixedPoint						AverageFramesPerSecond	= 0;
	public FixedPoint						AverageFPSWeight		= 0;
}
