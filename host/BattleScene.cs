// The start program, which does the engine's part of starting the game: a battle scene (the tutorial, a
// campaign map, the match against the computer, a duel). A battle map holds the fewest objects a battle needs:
// both main buildings and some free building places for each side, with the prefabs that the battle
// instantiates (warriors, buildings at each level, markers, projectiles).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameHost
{
	public static class BattleScene
	{
		// Where the level objects stand: x and y on the ground (the scene's x and z).
		private struct Place
		{
			public string m_strName;
			public ELevelObj m_eLevelObj;
			public ESide m_eSide;
			public float m_fX;
			public float m_fY;
			public bool m_bDestructable;

			public Place(string strName, ELevelObj eLevelObj, ESide eSide, float fX, float fY, bool bDestructable)
			{
				m_strName = strName;
				m_eLevelObj = eLevelObj;
				m_eSide = eSide;
				m_fX = fX;
				m_fY = fY;
				m_bDestructable = bDestructable;
			}
		}

		// The Order castle on the left and the Chaos main camp on the right, each with three building places
		// beside and before it; the main buildings stand within the camera's borders (Consts.Battle.Camera),
		// so that the camera can centre them. In the tutorial a Chaos scout tower stands on the nearest Chaos
		// place; its script makes the tower a target when its turn comes (src/Tutorial.cs). An Order guard tower
		// stands by the path of the tutorial's first goblins, which attack it (the castle is never a target) and
		// fall to it; the three free Order places take the three towers that the player builds. A damaged cottage
		// can stand on the Order place before the castle (src/BattleIntro.cs, the repair on map 1).
		private static List<Place> GetMap(bool bTutorial, bool bDamagedCottage)
		{
			List<Place> listPlaces = new List<Place>();
			listPlaces.Add(new Place("Castle", ELevelObj.Castle, ESide.Order, -17f, 0f, true));
			listPlaces.Add(new Place("MainCamp", ELevelObj.MainCamp, ESide.Chaos, 17f, 0f, true));
			listPlaces.Add(new Place("BuildingPlace", ELevelObj.BuildingPlace, ESide.Order, -17f, 8f, false));
			listPlaces.Add(new Place("BuildingPlace", ELevelObj.BuildingPlace, ESide.Order, -17f, -8f, false));
			if (bDamagedCottage)
			{
				listPlaces.Add(new Place("Cottage", ELevelObj.Cottage, ESide.Order, -10f, 0f, true));
			}
			else
			{
				listPlaces.Add(new Place("BuildingPlace", ELevelObj.BuildingPlace, ESide.Order, -10f, 0f, false));
			}
			listPlaces.Add(new Place("BuildingPlace", ELevelObj.BuildingPlace, ESide.Chaos, 17f, 8f, false));
			listPlaces.Add(new Place("BuildingPlace", ELevelObj.BuildingPlace, ESide.Chaos, 17f, -8f, false));
			if (bTutorial)
			{
				listPlaces.Add(new Place("ScoutTower", ELevelObj.ScoutTower, ESide.Chaos, 10f, 0f, false));
				listPlaces.Add(new Place("GuardTower", ELevelObj.GuardTower, ESide.Order, -12f, -5f, true));
			}
			else
			{
				listPlaces.Add(new Place("BuildingPlace", ELevelObj.BuildingPlace, ESide.Chaos, 10f, 0f, false));
			}
			return listPlaces;
		}

		// Builds the scene of a battle of the side: the stage "Gameplay<Side>" ("Tutorial<Side>" in the tutorial,
		// after a fade-out splash), the camera, lights, particle systems, settings and the map.
		public static void Build(ESide eSide, bool bTutorial, bool bBattleIntro, bool bDamagedCottage)
		{
			string strStage = (bTutorial ? "Tutorial" : "Gameplay") + eSide;
			if (bTutorial)
			{
				Scenes.BuildGameObjects("SplashScreen");
				Scenes.AddSplashFadeOut(strStage);
			}
			else
			{
				Scenes.BuildGameObjects(strStage);
			}

			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			Scenes.AddScript<GameplayCam>(mainCamera);
			WarriorsCam warriorsCam = Scenes.AddScript<WarriorsCam>(mainCamera);
			warriorsCam.Side = eSide;
			warriorsCam.BestColor = Color.white;

			new GameObject("Directional Light").AddComponent<Light>();
			new GameObject("WarriorsLight").AddComponent<Light>();
			new GameObject("Souls").AddComponent<ParticleSystem>();
			new GameObject("SpellGlowParticles").AddComponent<ParticleSystem>();

			InitialSettings initialSettings = Scenes.AddScript<InitialSettings>(new GameObject("InitialSettings"));
			if (bTutorial)
			{
				// The tutorial has the player buy three guard towers, then three paladins, while the battle stands still.
				initialSettings.m_nOrderFood = 3 * Global.Consts.Battle.LevelObjs.Cost.GuardTower + 3 * Global.Consts.Battle.Warriors.Cost.Paladin;
			}

			// The items that the computer may use: all of the other side's.
			ESide eEnemySide = ItemDataManager.GetEnemySide(eSide);
			List<EMarketplaceItem> listEnemyItems = new List<EMarketplaceItem>();
			foreach (EMarketplaceItem eItem in Enum.GetValues(typeof(EMarketplaceItem)))
			{
				if (eItem != EMarketplaceItem.Unknown && Marketplace.GetMarketplaceItemSide(eItem) == eEnemySide)
				{
					listEnemyItems.Add(eItem);
				}
			}
			ValidMarketplaceItems validItems = Scenes.AddScript<ValidMarketplaceItems>(new GameObject("Marketplace"));
			validItems.m_validItemsArray = listEnemyItems.ToArray();

			foreach (Place place in GetMap(bTutorial, bDamagedCottage))
			{
				GameObject levelObj = new GameObject(place.m_strName);
				levelObj.tag = "LevelObj";
				levelObj.transform.position = new Vector3(place.m_fX, 0f, place.m_fY);
				LevelObjData data = Scenes.AddScript<LevelObjData>(levelObj);
				data.m_levelObj = place.m_eLevelObj;
				data.m_side = place.m_eSide;
				data.m_destructable = place.m_bDestructable;
				if (place.m_eLevelObj == ELevelObj.Cottage)
				{
					data.m_health = 0.4f;
				}
				AddRenderer<MeshRenderer>(levelObj);
			}

			Battle battle = Scenes.AddScript<Battle>(new GameObject(strStage));
			battle.HasBattleIntro = bBattleIntro;
			SetPrefabs(battle);
		}

		private static void AddRenderer<T>(GameObject gameObject) where T : Renderer
		{
			T renderer = gameObject.AddComponent<T>();
			renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
		}

		// A prefab: a template under an inactive holder, so that the scripts do not find it in the scene, while
		// its copies (Instantiate) come out active.
		private static GameObject CreatePrefab(GameObject holder, string strName)
		{
			GameObject prefab = new GameObject(strName);
			prefab.transform.parent = holder.transform;
			return prefab;
		}

		private static GameObject CreateChild(GameObject parent, string strName)
		{
			GameObject child = new GameObject(strName);
			child.transform.parent = parent.transform;
			return child;
		}

		// A warrior: an animated root, its bones (the third transform is where a dead warrior's soul rises,
		// src/WarriorSoul.cs) and a skinned mesh.
		private static GameObject CreateWarriorPrefab(GameObject holder, string strName)
		{
			GameObject warrior = CreatePrefab(holder, strName);
			warrior.AddComponent<Animation>();
			GameObject bones = CreateChild(warrior, "Bip01");
			GameObject pelvis = CreateChild(bones, "Bip01 Pelvis");
			pelvis.transform.localPosition = new Vector3(0f, 1f, 0f);
			AddRenderer<SkinnedMeshRenderer>(CreateChild(warrior, "Mesh"));
			return warrior;
		}

		// A building or building place of a side, with its level-object data.
		private static GameObject CreateLevelObjPrefab(GameObject holder, string strName, ELevelObj eLevelObj, ESide eSide, int nLevel, bool bDestructable, GameObject prfbReplaceOnDestruction)
		{
			GameObject levelObj = CreatePrefab(holder, strName);
			LevelObjData data = Scenes.AddScript<LevelObjData>(levelObj);
			data.m_levelObj = eLevelObj;
			data.m_side = eSide;
			data.m_level = nLevel;
			data.m_destructable = bDestructable;
			data.m_prfbReplaceOnDestruction = prfbReplaceOnDestruction;
			AddRenderer<MeshRenderer>(levelObj);
			return levelObj;
		}

		// The buildings of a side, indexed by the model enum (e.g. EOrderLevelObjModels.Castle_Level2): each
		// model is named <LevelObj>_Level<N>. A destroyed building leaves a building place; a main building
		// ends the battle instead.
		private static GameObject[] CreateLevelObjPrefabs<TModel>(GameObject holder, ESide eSide, ELevelObj eMainBuilding, GameObject prfbBuildingPlace) where TModel : struct, Enum
		{
			GameObject[] aPrefabs = new GameObject[Inspector.Count<TModel>()];
			foreach (TModel eModel in Enum.GetValues(typeof(TModel)))
			{
				int nIndex = Convert.ToInt32(eModel);
				if (nIndex < 0)
				{
					continue;
				}
				string strName = eModel.ToString();
				int nLevelAt = strName.IndexOf("_Level", StringComparison.Ordinal);
				ELevelObj eLevelObj = Enum.Parse<ELevelObj>(strName.Substring(0, nLevelAt));
				int nLevel = int.Parse(strName.Substring(nLevelAt + "_Level".Length));
				GameObject prfbRuins = eLevelObj == eMainBuilding ? null : prfbBuildingPlace;
				aPrefabs[nIndex] = CreateLevelObjPrefab(holder, strName, eLevelObj, eSide, nLevel, true, prfbRuins);
			}
			return aPrefabs;
		}

		private static void SetPrefabs(Battle battle)
		{
			GameObject holder = new GameObject("Prefabs");
			holder.active = false;

			battle.m_prfbMercenary = CreateWarriorPrefab(holder, "Mercenary");
			battle.m_prfbKnight = CreateWarriorPrefab(holder, "Knight");
			battle.m_prfbPaladin = CreateWarriorPrefab(holder, "Paladin");
			battle.m_prfbGoblin = CreateWarriorPrefab(holder, "Goblin");
			battle.m_prfbOrc = CreateWarriorPrefab(holder, "Orc");
			battle.m_prfbMutant = CreateWarriorPrefab(holder, "Mutant");

			battle.m_prfbBuildingPlaceOrder = CreateLevelObjPrefab(holder, "BuildingPlaceOrder", ELevelObj.BuildingPlace, ESide.Order, 1, false, null);
			battle.m_prfbBuildingPlaceChaos = CreateLevelObjPrefab(holder, "BuildingPlaceChaos", ELevelObj.BuildingPlace, ESide.Chaos, 1, false, null);
			battle.m_prfbOrderLevelObjs = CreateLevelObjPrefabs<EOrderLevelObjModels>(holder, ESide.Order, ELevelObj.Castle, battle.m_prfbBuildingPlaceOrder);
			battle.m_prfbChaosLevelObjs = CreateLevelObjPrefabs<EChaosLevelObjModels>(holder, ESide.Chaos, ELevelObj.MainCamp, battle.m_prfbBuildingPlaceChaos);

			// Markers drawn by model pools, which tell their prefabs apart by name.
			battle.m_prfbTargetBuilding = CreatePrefab(holder, "TargetBuilding");
			battle.m_prfbSelectedEntity = CreatePrefab(holder, "SelectedEntity");
			battle.m_prfbSelectedTowerRange = CreatePrefab(holder, "SelectedTowerRange");
			battle.m_prfbSpellRange = CreatePrefab(holder, "SpellRange");
			foreach (GameObject marker in new GameObject[] { battle.m_prfbTargetBuilding, battle.m_prfbSelectedEntity, battle.m_prfbSelectedTowerRange, battle.m_prfbSpellRange })
			{
				AddRenderer<MeshRenderer>(marker);
			}

			// One projectile for each EProjectile (src/Projectile.cs).
			GameObject[] aProjectiles = new GameObject[Inspector.Count<EProjectile>()];
			foreach (EProjectile eProjectile in Enum.GetValues(typeof(EProjectile)))
			{
				aProjectiles[(int)eProjectile] = CreatePrefab(holder, eProjectile.ToString());
			}
			battle.m_prfbTowerProjectiles = aProjectiles;
		}
	}
}
