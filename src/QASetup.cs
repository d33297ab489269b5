/*
 * At Start, turns off the debug panel's DivineMode option and its trigger, then sets the panel's
 * entry code to four digits derived from the local date, so the code changes each day. The date is
 * read as a yyyyMMdd integer, offset by the salt and mixed by Hash32shift. The last four decimal
 * digits of the hash become the code, thousands digit first, because each Insert(0, …) pushes
 * earlier digits right.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using midafen.braneria.Common;

namespace midafen.braneria.ClimberGame
{
	public class QASetup : MonoBehaviour
	{
		void Start()
		{
			SROptions.Current.DivineMode = false;
			SRDebug.Instance.IsTriggerEnabled = false;

			var code = MakeCode();
			SRDebug.Instance.Settings.EntryCode = code;
		}

		private IList<int> MakeCode()
		{
			var code = new List<int>();
			var today = DateTime.Now.ToString("yyyyMMdd");
			var todayi = Int32.Parse(today);
			var hashCode = Hash32shift(todayi);
			code.Insert(0, hashCode % 10);
			code.Insert(0, (hashCode / 10) % 10);
			code.Insert(0, (hashCode / 100) % 10);
			code.Insert(0, (hashCode / 1000) % 10);
			return code;
		}

		private ObscuredInt _salt = 997;

		private int Hash32shift(int key)
		{
			key = unchecked(key + _salt);

			key = (~key) + (key << 15);
			key = key ^ (key >> 12);
			key = key + (key << 2);
			key = key ^ (key >> 4);
			key = key * 2057;
			key = key ^ (key >> 16);
			return key;
		}
	}

}
