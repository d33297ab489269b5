/*
 * Static helpers shared by the game: log-message prefixing, screen-to-world conversions against
 * Camera.main, tag and UI child lookups, assertions that throw, a localization fallback, and a
 * wrapper over MadLevelManager for loading scenes and editing the level profile. Game scenes are
 * named like Game001, and their selector entries like Level001; every profile completion or lock
 * call converts the first form to the second with MadLevelGetSelectorNameFromGameName. A static
 * retry counter links the loaders: reloading the current level raises it, loading the selector or
 * the next level clears it, and completing a level sends it in an analytics event. The camera
 * helpers read Camera.main on every call, so a camera tagged MainCamera must exist.
 */
namespace midafen.braneria.ClimberGame
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.Analytics;
	using UnityEngine.UI;

	public class ClimberUtils
	{
		public static readonly string APP_VERSION = "1.1.A";
		public static readonly string LEVEL_SELECTOR_LEVEL_NAME = "Top Level Select";
		public static readonly string LEVELS_INIT_GAME_NAME = "Game001";
		public static readonly string CONSOLE_PREFIX = "Climber";

		/// <summary>
		/// Keys are game scene names and values are their English titles;
		/// MadLevelGameNameToEnglishTitle reads it and gives string.Empty for any name not listed.
		/// </summary>
		private static readonly Dictionary<string, string> GameTitleMap = new Dictionary<string, string>()
		{{"Game001", "The Maneuvering"},
				{"Game002", "The Dynamite"},
				{"Game003", "The Healing"},
				{"Game004", "What You've Learned"},
				{"Game005", "The Path"},
				{"Game006", "The Chase"},
				{"Game007", "I Don't Like This"},
				{"Game008", "I Really Don't Like This"},
				{"Game009", "The Structure"},
				{"Game010", "Thou Shall Not Pass"},};

		/// <summary>
		/// Txt("loaded") gives "Climber: loaded".
		/// </summary>
		public static string Txt(string s)
		{
			return CONSOLE_PREFIX + ": " + s;
		}

		/// <summary>
		/// GetComponentsInChildren includes renderers on obj itself; the first renderer whose
		/// world-space bounds touch the frustum returns true, and an object with no renderers gives
		/// false.
		/// </summary>
		public static bool IsInMainCameraView(GameObject obj)
		{
			var planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
			foreach (var re in obj.GetComponentsInChildren<Renderer>())
			{
				if (GeometryUtility.TestPlanesAABB(planes, re.bounds))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Time.realtimeSinceStartup is not scaled by Time.timeScale, so this wait still ends while
		/// the game is paused with timeScale 0. The deadline is checked once per frame, so it can
		/// overrun by up to a frame, and a duration of zero or less ends without yielding.
		/// </summary>
		public static IEnumerator WaitForRealSeconds(float duration)
		{
			float t0 = Time.realtimeSinceStartup;
			float t1 = t0 + duration;
			while (Time.realtimeSinceStartup < t1)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// The weights are fractions of the screen size, so (0.5, 0.5) is the screen centre and (0,
		/// 0) the bottom-left corner; z is the distance from the camera in world units.
		/// </summary>
		public static Vector3 WorldPosByScreenXYWeight(float screenXWeight, float screenYWeight, float z)
		{
			return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * screenXWeight, Screen.height * screenYWeight, z));
		}

		public static Vector3 ScreenTopLeftInWorld(float z)
		{
			return Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, z));
		}

		public static Vector3 ScreenTopRightInWorld(float z)
		{
			return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, z));
		}

		public static float ScreenWidthInWorld(float z)
		{
			// Subtracting the x of the two top corners at the same depth gives the visible width
			// at that distance.
			return ScreenTopRightInWorld(z).x - ScreenTopLeftInWorld(z).x;
		}

		public static float ScreenHeightInWorld(float z)
		{
			// WorldPosByScreenXYWeight(0, 0, z) is the bottom-left corner, so this subtracts the
			// bottom edge's y from the top edge's y.
			return ScreenTopLeftInWorld(z).y - WorldPosByScreenXYWeight(0f, 0f, z).y;
		}

		/// <summary>
		/// Projects pos to the screen, replaces only its screen y, and projects back with the same
		/// depth. The result keeps the point's distance from the camera and its horizontal screen
		/// position.
		/// </summary>
		public static Vector3 WorldFormScreenYPosition(Vector3 pos, float y)
		{
			var screenVec = Camera.main.WorldToScreenPoint(pos);
			return Camera.main.ScreenToWorldPoint(new Vector3(screenVec.x, y, screenVec.z));
		}

		public static Vector3 WorldFormScreenXPosition(Vector3 pos, float x)
		{
			var screenVec = Camera.main.WorldToScreenPoint(pos);
			return Camera.main.ScreenToWorldPoint(new Vector3(x, screenVec.y, screenVec.z));
		}

		/// <summary>
		/// defaultVal is returned only when no object has the tag. If a tagged object is found but
		/// has no T, the result of GetComponent is returned instead.
		/// </summary>
		public static T GetComponentByTag<T>(string tag, T defaultVal = default(T))
		{
			var gmo = GameObject.FindGameObjectWithTag(tag);
			return (gmo != null) ? gmo.GetComponent<T>() : defaultVal;
		}

		public static int GetNumberOfGameScenes()
		{
			var levelNums = 0;
			// Every profile name starting with "Game" is counted; selector entries and other names
			// are not.
			foreach (var scene in MadLevelManager.MadLevelProfile.GetLevelNames())
			{
				if (scene.StartsWith("Game"))
				{
					levelNums += 1;
				}
			}
			return levelNums;
		}

		public static bool IsGameScene()
		{
			// Build indexes 0 and 1 are treated as non-game scenes, and index 0 is the level
			// chooser.
			var levelNum = Application.loadedLevel;
			return (levelNum != 0) && (levelNum != 1);
		}

		public static bool IsLevelChooserScene()
		{
			return Application.loadedLevel == 0;
		}

		public static string MadLevelGetArgName()
		{
			return MadLevelManager.MadLevel.arguments;
		}

		/// <summary>
		/// Any parse failure gives difficulty index 0. That covers null or non-numeric arguments
		/// and values outside the int range.
		/// </summary>
		public static int MadLevelGetArgDifficultyIndex()
		{
			var arg = MadLevelManager.MadLevel.arguments;
			try
			{
				return Int32.Parse(arg);
			}
			catch
			{
				return 0;
			}
		}

		public static string MadLevelGetCurrentGameName()
		{
			return MadLevelManager.MadLevel.currentLevelName;
		}

		/// <summary>
		/// A null name makes Dictionary.TryGetValue throw ArgumentNullException, so it does not
		/// fall back to string.Empty.
		/// </summary>
		public static string MadLevelGameNameToEnglishTitle(string name)
		{
			string title;
			return GameTitleMap.TryGetValue(name, out title) ? title : string.Empty;
		}

		public static string MadLevelGetSelectorNameFromGameName(string gameName)
		{
			// Every occurrence of "Game" is replaced, so "Game003" becomes "Level003".
			return gameName.Replace("Game", "Level");
		}

		public static string MadLevelGetCurrentSelectorName()
		{
			return MadLevelGetSelectorNameFromGameName(MadLevelManager.MadLevel.currentLevelName);
		}

		public static string MadLevelGetNextGameName()
		{
			return MadLevelManager.MadLevel.GetNextLevelNameTo(MadLevelManager.MadLevel.currentLevelName);
		}

		public static bool MadLevelHasMoreGame()
		{
			// Gives false when no level is current, for example in a scene not loaded through
			// MadLevel, and also when the current level has no next level.
			if (string.IsNullOrEmpty(MadLevelManager.MadLevel.currentLevelName))
			{
				return false;
			}
			if (string.IsNullOrEmpty(MadLevelManager.MadLevel.GetNextLevelNameTo(MadLevelManager.MadLevel.currentLevelName)))
			{
				return false;
			}
			return true;
		}

		public static void MadLevelLevelLoadSelection()
		{
			// Leaving for the selector starts the retry count over for whichever level is played
			// next.
			_currentLevelRetry = 0;
			MadLevelManager.MadLevel.LoadLevelByName(LEVEL_SELECTOR_LEVEL_NAME);
		}

		public static void MadLevelLoadNextLevel()
		{
			_currentLevelRetry = 0;
			MadLevelManager.MadLevel.LoadLevelByName(MadLevelGetNextGameName());
		}

		public static void MadLevelReloadCurrentLevel()
		{
			// The counter is raised before the reload, so it counts attempts after the first and
			// is still set when the reloaded level completes.
			++_currentLevelRetry;
			MadLevelManager.MadLevel.LoadLevelByName(MadLevelGetCurrentGameName());
		}

		public static void MadLevelSetCurrentCompleted()
		{
			// The analytics event is named after the selector entry and carries the retry count.
			// The counter is not cleared here; the next load of another level or the selector
			// clears it.
			var curr = MadLevelGetCurrentSelectorName();
			Analytics.CustomEvent(curr, new Dictionary<string, object>
			{{"retry", _currentLevelRetry}});
			MadLevelManager.MadLevelProfile.SetCompleted(curr, true);
		}

		public static void MadLevelSetCompletedAll()
		{
			// Marks every profile entry completed and unlocked under its selector name.
			foreach (var name in MadLevelManager.MadLevelProfile.GetLevelNames())
			{
				MadLevelManager.MadLevelProfile.SetCompleted(MadLevelGetSelectorNameFromGameName(name), true);
				MadLevelManager.MadLevelProfile.SetLocked(MadLevelGetSelectorNameFromGameName(name), false);
			}
		}

		public static void MadLevelSetCompletedUpTo(int lastCompletedNum)
		{
			foreach (var name in MadLevelManager.MadLevelProfile.GetLevelNames())
			{
				var lvlNum = name.Replace("Level", string.Empty);
				// The "Game" prefix is stripped before parsing; names that still are not a number
				// afterwards throw in Int32.Parse and are skipped by the empty catch.
				lvlNum = name.Replace("Game", string.Empty);
				try
				{
					var num = Int32.Parse(lvlNum);
					// Only levels below lastCompletedNum count as done. With 4, Game001 to Game003
					// end completed and unlocked, while Game004 onward end not completed and
					// locked.
					if ((0 < num) && (num <= (lastCompletedNum - 1)))
					{
						MadLevelManager.MadLevelProfile.SetCompleted(MadLevelGetSelectorNameFromGameName(name), true);
						MadLevelManager.MadLevelProfile.SetLocked(MadLevelGetSelectorNameFromGameName(name), false);
					}
					else
					{
						MadLevelManager.MadLevelProfile.SetCompleted(MadLevelGetSelectorNameFromGameName(name), false);
						MadLevelManager.MadLevelProfile.SetLocked(MadLevelGetSelectorNameFromGameName(name), true);
					}
				}
				catch (Exception)
				{}
			}
			// The first level is unlocked last, so it stays playable even when lastCompletedNum is
			// 1 or less and the loop locked it.
			MadLevelManager.MadLevelProfile.SetLocked(MadLevelGetSelectorNameFromGameName(LEVELS_INIT_GAME_NAME), false);
		}

		public static void MadLevelSetCompletedReset()
		{
			foreach (var name in MadLevelManager.MadLevelProfile.GetLevelNames())
			{
				MadLevelManager.MadLevelProfile.SetCompleted(MadLevelGetSelectorNameFromGameName(name), false);
				MadLevelManager.MadLevelProfile.SetLocked(MadLevelGetSelectorNameFromGameName(name), true);
			}
			// As with MadLevelSetCompletedUpTo, the first level is unlocked after the loop so a
			// full reset still leaves one playable level.
			MadLevelManager.MadLevelProfile.SetLocked(MadLevelGetSelectorNameFromGameName(LEVELS_INIT_GAME_NAME), false);
		}

		/// <summary>
		/// Counts profile names starting with "Level" whose entries are not locked, so it reads
		/// lock state rather than the completed flag.
		/// </summary>
		public static int MadLevelCompletedGameCount()
		{
			var count = 0;
			foreach (var name in MadLevelManager.MadLevelProfile.GetLevelNames())
			{
				if (!name.StartsWith("Level"))
				{
					continue;
				}
				if (MadLevelManager.MadLevelProfile.IsLocked(MadLevelGetSelectorNameFromGameName(name)))
				{
					continue;
				}
				count += 1;
			}
			return count;
		}

		public static void SetUIButtonText(Button button, string text)
		{
			// Only direct children are searched, and only the first child named "Text" is changed;
			// that child must carry a Text component. If no child matches, nothing changes.
			foreach (Transform child in button.transform)
			{
				if(child.name == "Text")
				{
					child.GetComponent<Text>().text = text;
					break;
				}
			}
		}

		public static void SetUIToggleText(Toggle toggle, string text)
		{
			// Same search as SetUIButtonText, but for a direct child named "Label", which must
			// carry a Text component.
			foreach (Transform child in toggle.transform)
			{
				if (child.name == "Label")
				{
					child.GetComponent<Text>().text = text;
					break;
				}
			}
		}

		public static void AssertOnTrue(bool condition, string message, object context)
		{
			// Throws when condition is true, by passing its negation to AssertOnFalse.
			AssertOnFalse(!condition, message, context);
		}

		public static void AssertOnFalse(bool condition, string message, object context)
		{
			if (!condition)
			{
				if (context != null)
				{
					// With a context, the message includes its runtime type, as in "Climber: <full
					// type name>: message".
					throw new Exception(CONSOLE_PREFIX + ": " + context.GetType() + ": " + message);
				}
				throw new Exception(CONSOLE_PREFIX + ": " + message);
			}
		}

		public static string LocalizedString(string key)
		{
			var value = I2.Loc.ScriptLocalization.Get(key);
			// A null or empty translation falls back to the key, so missing entries show the key
			// instead of blank text.
			return string.IsNullOrEmpty(value) ? key : value;
		}

		public static int LevelRetryCount
		{
			get { return _currentLevelRetry; }
		}

		/// <summary>
		/// Static, so the count survives scene loads and is shared by every caller for the life of
		/// the process.
		/// </summary>
		static int _currentLevelRetry = 0;
	}
}
